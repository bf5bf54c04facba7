/*
 * Represents one characteristic of a connected logger by its UUID, and holds the configuration as
 * bindable properties that a view can show and change. BluetoothService.OpenConnection creates one
 * of these for each characteristic the device lists. Enums, ints and flags start at their
 * defaults, and the four limit objects are created empty in the constructor. The view can
 * therefore bind to all of them before any configuration is read.
 */
using System;
using Common.Xamarin.User.Preferences;
using Common.Xamarin.Utils;
using BridaRa.Models;

namespace BridaRa.ViewModels
{
    /// <summary>
    /// A GATT characteristic of a connected logger. On the configuration characteristic it also
    /// carries the decoded configuration: the modes, the radio-button flags ConfigurationView shows and
    /// edits, the start delay, the logging interval and the four alarm limits.
    /// </summary>
    public class BleGattCharacteristicViewModel : BindableBase
    {
        /// <summary>
        /// The mode enums and the Selected flags below are separate fields, so setting a mode
        /// changes no flag, and setting a flag changes no mode.
        /// </summary>
        private StartMode _startModeValue;
        private StopMode _stopModeValue;
        private MemoryMode _memoryModeValue;
        /// <summary>
        /// Flags come in groups: alarm on or off; immediate, push-button or delayed start; never or
        /// push-button stop; wrap or stop when full; Fahrenheit or Celsius. Nothing here clears a
        /// group's other flags when one is set, so the code that sets one must clear its partners.
        /// </summary>
        private bool _alarmEnabledSelected;
        private bool _alarmDisabledSelected;
        private bool _immediateSelected;
        private bool _pushButtonStartSelected;
        private bool _delayedStartSelected;
        private bool _neverStopSelected;
        private bool _pushButtonStopSelected;
        private bool _wrapWhenFullSelected;
        private bool _stopWhenFullSelected;
        private bool _fahrenheitSelected;
        private bool _celsiusSelected;
        private int _delayedDays;
        private int _delayedHours;
        private int _delayedMinutes;
        private int _minutesLoggingSliderValue;
        private int _hoursLoggingSliderValue;

        /// <summary>
        /// The limits are created here because their properties are get-only: a view binds to these
        /// same four instances for the object's whole life, and new limits go into their Value
        /// instead of replacing them.
        /// </summary>
        public BleGattCharacteristicViewModel(Guid id)
        {
            Id = id;
            CH1Low = new ChannelLimit();
            CH1High = new ChannelLimit();
            CH2Low = new ChannelLimit();
            CH2High = new ChannelLimit();
        }

        /// <summary>
        /// The characteristic's UUID as the device listed it; BluetoothService reads by
        /// Characteristic[index].Id, so list order decides which characteristic is read.
        /// </summary>
        public Guid Id { get; }

        public StartMode StartModeValue { get => _startModeValue; set => SetProperty(ref _startModeValue, value); }
        public StopMode StopModeValue { get => _stopModeValue; set => SetProperty(ref _stopModeValue, value); }
        public MemoryMode MemoryModeValue { get => _memoryModeValue; set => SetProperty(ref _memoryModeValue, value); }
        /// <summary>
        /// Plain auto-properties, unlike those around them: setting UnitPreferenceValue or
        /// AlarmEnabled raises no PropertyChanged, so a bound view does not see the change.
        /// </summary>
        public UnitOfMeasure UnitPreferenceValue { get; set; }
        public bool AlarmEnabled { get; set; }

        public bool AlarmEnabledSelected { get => _alarmEnabledSelected; set => SetProperty(ref _alarmEnabledSelected, value); }
        public bool AlarmDisabledSelected { get => _alarmDisabledSelected; set => SetProperty(ref _alarmDisabledSelected, value); }
        public bool ImmediateSelected { get => _immediateSelected; set => SetProperty(ref _immediateSelected, value); }
        public bool PushButtonStartSelected { get => _pushButtonStartSelected; set => SetProperty(ref _pushButtonStartSelected, value); }
        public bool DelayedStartSelected { get => _delayedStartSelected; set => SetProperty(ref _delayedStartSelected, value); }
        public bool NeverStopSelected { get => _neverStopSelected; set => SetProperty(ref _neverStopSelected, value); }
        public bool PushButtonStopSelected { get => _pushButtonStopSelected; set => SetProperty(ref _pushButtonStopSelected, value); }
        public bool WrapWhenFullSelected { get => _wrapWhenFullSelected; set => SetProperty(ref _wrapWhenFullSelected, value); }
        public bool StopWhenFullSelected { get => _stopWhenFullSelected; set => SetProperty(ref _stopWhenFullSelected, value); }
        public bool FahrenheitSelected { get => _fahrenheitSelected; set => SetProperty(ref _fahrenheitSelected, value); }
        public bool CelsiusSelected { get => _celsiusSelected; set => SetProperty(ref _celsiusSelected, value); }

        public int DelayedDays { get => _delayedDays; set => SetProperty(ref _delayedDays, value); }
        public int DelayedHours { get => _delayedHours; set => SetProperty(ref _delayedHours, value); }
        public int DelayedMinutes { get => _delayedMinutes; set => SetProperty(ref _delayedMinutes, value); }

        /// <summary>The logging interval is hours plus minutes, each sent in one byte.</summary>
        public int MinutesLoggingSliderValue { get => _minutesLoggingSliderValue; set => SetProperty(ref _minutesLoggingSliderValue, value); }
        /// <summary>
        /// E.g. 1 hour 30 minutes is Hours 1 and Minutes 30, an interval of 90 minutes; with one
        /// byte each, each part must stay within 0 to 255.
        /// </summary>
        public int HoursLoggingSliderValue { get => _hoursLoggingSliderValue; set => SetProperty(ref _hoursLoggingSliderValue, value); }

        /// <summary>Humidity limits, shown with a "%" suffix.</summary>
        public ChannelLimit CH1Low { get; }
        public ChannelLimit CH1High { get; }

        /// <summary>Temperature limits, shown with a "°C" or "°F" suffix.</summary>
        public ChannelLimit CH2Low { get; }
        public ChannelLimit CH2High { get; }
    }

    /// <summary>
    /// One alarm limit as shown, with its unit, and whether it is the one being edited.
    /// </summary>
    public class ChannelLimit : BindableModel
    {
        private string _value;

        /// <summary>
        /// Holds display text including its unit, e.g. "25%" or "8°C", so any number must be parsed
        /// back out of it.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                // No equality check, so every set raises PropertyChanged, even when the text is
                // unchanged.
                _value = value;
                RaisePropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// Raises no PropertyChanged, so a view bound to Selected does not refresh when it changes.
        /// </summary>
        public bool Selected { get; set; }
    }
}
