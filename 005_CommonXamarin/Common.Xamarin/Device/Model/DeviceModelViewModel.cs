using System.Linq;
using Common.Xamarin.Device.Channel.Specification;
using DeviceCloud.Domain;

namespace Common.Xamarin.Device.Model
{
    /// <summary>
    /// A device model (DeviceModelVm) with its channel specifications in channel order.
    /// </summary>
    public class DeviceModelViewModel
    {
        public long Id { get; set; }
        public string Model { get; set; }
        public string Alias { get; set; }
        public string Name { get; set; }
        public int? DeviceType { get; set; }
        public double MaxBattery { get; set; }
        public double MinBattery { get; set; }
        public double LowBattery { get; set; }
        public ChannelSpecificationViewModel[] ChannelSpecifications { get; set; }
    }

    public static class DeviceModelExtensions
    {
        public static DeviceModelViewModel ToViewModel(this DeviceModelVm deviceModel)
        {
            return new DeviceModelViewModel
            {
                Id = deviceModel.Id,
                Model = deviceModel.Model,
                Alias = deviceModel.Alias,
                Name = deviceModel.Name,
                DeviceType = deviceModel.DeviceType,
                MaxBattery = deviceModel.MaxBattery,
                MinBattery = deviceModel.MinBattery,
                LowBattery = deviceModel.LowBattery,
                ChannelSpecifications = deviceModel.ChannelSpecifications?
                    .Select(specification => specification.ToViewModel())
                    .ToArray() ?? new ChannelSpecificationViewModel[0]
            };
        }
    }
}
