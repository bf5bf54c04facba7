/*
 * Converts between the wire DeviceVm and the DeviceViewModel that screens bind to. ToViewModel
 * supplies defaults for nullable wire fields and converts the summary, settings and model through
 * their own extensions. ToNetModel sends back the editable fields and the settings.
 */
using System.Linq;
using Common.Xamarin.Device.Model;
using Common.Xamarin.Device.Setting;
using Common.Xamarin.Device.Summary;
using Common.Xamarin.Extensions;
using DeviceCloud.Domain;

namespace Common.Xamarin.Device
{
    public static class DeviceExtensions
    {
        /// <summary>
        /// A missing logging interval reads as one minute, missing settings as none.
        /// </summary>
        public static DeviceViewModel ToViewModel(this DeviceVm device)
        {
            // A missing time zone becomes index 0, and missing IsActive or HasLostConnectivity
            // become false. Any int interval converts, named or not. The DeviceModel setter first
            // sets DeviceModelId from the model, then the later DeviceModelId line overwrites it.
            // Example: wire DeviceModelId 7 with model Id 9 ends as 7; a null wire id ends as 9.
            return new DeviceViewModel
            {
                Id = device.Id,
                AccountId = device.AccountId,
                SerialNumber = device.SerialNumber,
                DeviceKey = device.DeviceKey,
                Name = device.Name,
                Description = device.Description,
                LocationId = device.LocationId,
                LocationName = device.LocationName,
                TimeZone = device.Timezone ?? 0,
                Altitude = device.Altitude,
                LoggingInterval = device.LoggingInterval.HasValue
                    ? (LoggingInterval)device.LoggingInterval.Value
                    : LoggingInterval.OneMinute,
                PredecessorSerialNumber = device.PredecessorSerialNumber,
                IsActive = device.IsActive.GetValueOrDefault(),
                HasLostConnectivity = device.HasLostConnectivity.GetValueOrDefault(),
                DeviceSummary = device.DeviceSummary?.ToViewModel(),
                DeviceSettings = (device.DeviceSettings ?? Enumerable.Empty<DeviceSettingVm>())
                    .Select(setting => setting.ToViewModel())
                    .ToObservableCollection(),
                DeviceModel = device.DeviceModel?.ToViewModel(),
                DeviceModelId = device.DeviceModelId ?? device.DeviceModel?.Id
            };
        }

        /// <summary>
        /// The summary and the model stay behind: the cloud keeps them, DeviceModelId names the model.
        /// </summary>
        public static DeviceVm ToNetModel(this DeviceViewModel device)
        {
            // Nullable wire fields always get concrete values, so a device read without an
            // interval is written back with OneMinute's number. Null settings are sent as null.
            return new DeviceVm
            {
                Id = device.Id,
                AccountId = device.AccountId,
                SerialNumber = device.SerialNumber,
                DeviceKey = device.DeviceKey,
                DeviceModelId = device.DeviceModelId,
                Name = device.Name,
                Description = device.Description,
                LocationId = device.LocationId,
                LocationName = device.LocationName,
                Timezone = device.TimeZone,
                Altitude = device.Altitude,
                LoggingInterval = (int)device.LoggingInterval,
                PredecessorSerialNumber = device.PredecessorSerialNumber,
                IsActive = device.IsActive,
                HasLostConnectivity = device.HasLostConnectivity,
                DeviceSettings = device.DeviceSettings?.Select(setting => setting.ToNetModel()).ToList()
            };
        }
    }
}
