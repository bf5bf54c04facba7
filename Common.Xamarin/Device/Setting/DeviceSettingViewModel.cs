using Common.Xamarin.MinMaxSettings;
using Common.Xamarin.Utils;
using DeviceCloud.Domain;

namespace Common.Xamarin.Device.Setting
{
    /// <summary>
    /// One channel's name, alias and alarm limits (DeviceSettingVm) as the settings screens edit
    /// them.
    /// </summary>
    public class DeviceSettingViewModel : BindableBase, IMinMaxSettings
    {
        private string _channelName;
        private string _alias;
        private double _min;
        private double _max;
        private string _unitLabel;

        public long Id { get; set; }
        public string SerialNumber { get; set; }
        public long AccountId { get; set; }
        public int Channel { get; set; }

        public string ChannelName
        {
            get => _channelName;
            set => SetProperty(ref _channelName, value);
        }

        public string Alias
        {
            get => _alias;
            set => SetProperty(ref _alias, value);
        }

        public double Min
        {
            get => _min;
            set => SetProperty(ref _min, value);
        }

        public double Max
        {
            get => _max;
            set => SetProperty(ref _max, value);
        }

        public bool SentToDevice { get; set; }
        public string DataType { get; set; }
        public bool? IsDeactivated { get; set; }

        /// <summary>
        /// The unit Min and Max are in.
        /// </summary>
        public string UnitLabel
        {
            get => _unitLabel;
            set => SetProperty(ref _unitLabel, value);
        }

        /// <summary>
        /// Puts Min and Max into the unit <paramref name="unitLabel"/> names. Between Celsius and
        /// Fahrenheit the limits are converted; limits with no unit yet count as Celsius, the unit
        /// devices keep them in. For any other unit only the label is taken. A null label changes
        /// nothing, and converting to the unit already held changes nothing, so repeated calls are
        /// safe.
        /// </summary>
        public void ConvertUnits(string unitLabel)
        {
            if (unitLabel == null)
            {
                return;
            }

            var fromCelsius = UnitLabel == null || TemperatureUnits.IsCelsius(UnitLabel);
            if (TemperatureUnits.IsFahrenheit(unitLabel) && fromCelsius)
            {
                Min = TemperatureUnits.CelsiusToFahrenheit(Min);
                Max = TemperatureUnits.CelsiusToFahrenheit(Max);
            }
            else if (TemperatureUnits.IsCelsius(unitLabel) && TemperatureUnits.IsFahrenheit(UnitLabel))
            {
                Min = TemperatureUnits.FahrenheitToCelsius(Min);
                Max = TemperatureUnits.FahrenheitToCelsius(Max);
            }

            UnitLabel = unitLabel;
        }
    }

    public static class DeviceSettingExtensions
    {
        public static DeviceSettingViewModel ToViewModel(this DeviceSettingVm setting)
        {
            return new DeviceSettingViewModel
            {
                Id = setting.Id,
                SerialNumber = setting.SerialNumber,
                AccountId = setting.AccountId,
                Channel = setting.Channel,
                ChannelName = setting.ChannelName,
                Alias = setting.Alias,
                Min = setting.Min,
                Max = setting.Max,
                SentToDevice = setting.SentToDevice,
                DataType = setting.DataType,
                IsDeactivated = setting.IsDeactivated,
                UnitLabel = setting.UnitLabel
            };
        }

        public static DeviceSettingVm ToNetModel(this DeviceSettingViewModel setting)
        {
            return new DeviceSettingVm
            {
                Id = setting.Id,
                SerialNumber = setting.SerialNumber,
                AccountId = setting.AccountId,
                Channel = setting.Channel,
                ChannelName = setting.ChannelName,
                Alias = setting.Alias,
                Min = setting.Min,
                Max = setting.Max,
                SentToDevice = setting.SentToDevice,
                DataType = setting.DataType,
                IsDeactivated = setting.IsDeactivated,
                UnitLabel = setting.UnitLabel
            };
        }
    }
}
