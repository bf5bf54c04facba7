/*
 * Holds a device's editable fields as bindable properties. Each raises a change notification
 * through SetProperty, except Id, which notifies nothing. Two values are derived: TimeZoneString
 * looks TimeZone up in DeviceCloudTimeZone.TimeZones, and CanConfigureAltitude checks the settings
 * for a pressure channel. The TimeZone and DeviceSettings setters raise those extra notifications.
 * Assigning DeviceModel also overwrites DeviceModelId, so of the two, whichever is assigned last
 * decides the id.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Xamarin.Device.Model;
using Common.Xamarin.Device.Setting;
using Common.Xamarin.Device.Summary;
using Common.Xamarin.TimeZone;
using Common.Xamarin.Utils;

namespace Common.Xamarin.Device
{
    /// <summary>
    /// A device as the screens show and edit it (DeviceVm plus its summary, settings and model as
    /// view models).
    /// </summary>
    public class DeviceViewModel : BindableBase
    {
        /// <summary>
        /// Compared ignoring case, so "pressure" and "PRESSURE" also count.
        /// </summary>
        private const string PressureDataType = "Pressure";

        private long _accountId;
        private string _serialNumber;
        private string _deviceKey;
        private long? _deviceModelId;
        private string _name;
        private string _description;
        private long? _locationId;
        private string _locationName;
        /// <summary>
        /// Defaults to 0, the first entry of the time-zone list.
        /// </summary>
        private int _timeZone;
        private int? _altitude;
        private LoggingInterval _loggingInterval;
        private string _predecessorSerialNumber;
        private bool _isActive;
        private bool _hasLostConnectivity;
        private DeviceSummaryViewModel _deviceSummary;
        /// <summary>
        /// Starts as an empty collection rather than null, so CanConfigureAltitude reads false on a
        /// new device.
        /// </summary>
        private ObservableCollection<DeviceSettingViewModel> _deviceSettings = new ObservableCollection<DeviceSettingViewModel>();
        private DeviceModelViewModel _deviceModel;

        /// <summary>
        /// A plain property: bound views are not told when it changes.
        /// </summary>
        public long Id { get; set; }

        public long AccountId
        {
            get => _accountId;
            set => SetProperty(ref _accountId, value);
        }

        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }

        public string DeviceKey
        {
            get => _deviceKey;
            set => SetProperty(ref _deviceKey, value);
        }

        public long? DeviceModelId
        {
            get => _deviceModelId;
            set => SetProperty(ref _deviceModelId, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public long? LocationId
        {
            get => _locationId;
            set => SetProperty(ref _locationId, value);
        }

        public string LocationName
        {
            get => _locationName;
            set => SetProperty(ref _locationName, value);
        }

        /// <summary>
        /// Index in DeviceCloudTimeZone.TimeZones (DeviceVm.Timezone).
        /// </summary>
        public int TimeZone
        {
            get => _timeZone;
            set
            {
                // TimeZoneString is announced only when TimeZone actually changes.
                if (SetProperty(ref _timeZone, value))
                {
                    RaisePropertyChanged(nameof(TimeZoneString));
                }
            }
        }

        /// <summary>
        /// Recomputed on every read. TimeZone has to be an index that DeviceCloudTimeZone.TimeZones
        /// holds.
        /// </summary>
        public string TimeZoneString => DeviceCloudTimeZone.TimeZones[TimeZone];

        public int? Altitude
        {
            get => _altitude;
            set => SetProperty(ref _altitude, value);
        }

        public LoggingInterval LoggingInterval
        {
            get => _loggingInterval;
            set => SetProperty(ref _loggingInterval, value);
        }

        public string PredecessorSerialNumber
        {
            get => _predecessorSerialNumber;
            set => SetProperty(ref _predecessorSerialNumber, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public bool HasLostConnectivity
        {
            get => _hasLostConnectivity;
            set => SetProperty(ref _hasLostConnectivity, value);
        }

        public DeviceSummaryViewModel DeviceSummary
        {
            get => _deviceSummary;
            set => SetProperty(ref _deviceSummary, value);
        }

        /// <summary>
        /// One setting per channel, in channel order.
        /// </summary>
        public ObservableCollection<DeviceSettingViewModel> DeviceSettings
        {
            get => _deviceSettings;
            set
            {
                // Only replacing the whole collection announces CanConfigureAltitude. Adding or
                // removing items in the current collection does not.
                if (SetProperty(ref _deviceSettings, value))
                {
                    RaisePropertyChanged(nameof(CanConfigureAltitude));
                }
            }
        }

        /// <summary>
        /// Setting a model also sets DeviceModelId to its id.
        /// </summary>
        public DeviceModelViewModel DeviceModel
        {
            get => _deviceModel;
            set
            {
                // Assigning null clears the model but keeps the previous DeviceModelId.
                SetProperty(ref _deviceModel, value);
                if (value != null)
                {
                    // Runs even when the same model is assigned again, which re-syncs the id.
                    DeviceModelId = value.Id;
                }
            }
        }

        /// <summary>
        /// Altitude matters only to a device that measures pressure.
        /// </summary>
        public bool CanConfigureAltitude =>
            DeviceSettings?.Any(setting => string.Equals(setting.DataType, PressureDataType, StringComparison.OrdinalIgnoreCase)) == true;
    }
}
