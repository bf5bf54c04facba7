/*
 * Reads and rewrites the configuration of a connected BLE device that reports a humidity channel
 * (CH1, shown with "%") and a temperature channel (CH2, shown with "°C" or "°F"). On navigation
 * in, it looks up two services on the current peripheral by ID, subscribes to MessagingCenter
 * "Config" messages and then sends a read command. The reply arrives through that subscription and
 * LoadConfiguration unpacks it into ConfigInfoCharacteristic, while a direct device-info read
 * fills battery, serial number and live readings. The configure button toggles between read-only
 * and edit mode; the second press validates the limits, packs a 16-byte payload and writes it
 * after a time-stamped command. ConfigInfoCharacteristic is the state that every step shares,
 * holding limits as suffixed strings and the start, stop, memory and unit choices as both enum
 * values and mutually exclusive selection flags.
 */
using Acr.UserDialogs;
using Common.Xamarin.User.Preferences;
using Common.Xamarin.Utils;
using nexus.core.logging;
using nexus.protocols.ble.gatt;
using System;
using System.Collections.Generic;
using System.Linq;
using BridaRa.ViewModels;
using BridaRa.Services;
using Xamarin.Forms;
using ConnectionState = nexus.protocols.ble.ConnectionState;


namespace BridaRa.ViewModels
{
    public class BleDeviceDetailPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The peripheral comes from the constructor; the service and characteristic view models
        /// are found in OnNavigatedTo. Until then, the configuration handlers have no
        /// characteristic to work on.
        /// </summary>
        private BlePeripheralViewModel _currentPeripheral;
        private BleGattServiceViewModel _bleCustomService;
        private BleGattCharacteristicViewModel _deviceInfoCharacteristic;
        private BleGattCharacteristicViewModel _configInfoCharacteristic;

        private BluetoothService _bluetoothService;
        private IUserDialogs _acrDialog;
        private readonly NavigationService _navigationService;
        
        private int _days;
        private int _hours;
        private int _minutes;
        private string _serialNum;
        private string _activeAlarmValue;
        private string _battery;
        private bool _delayedStartVisible;
        private bool _configurationModeEnabled;
        private bool _readOnlyModeEnabled;
        private bool _hideHumiditySetting;
        private string _configureButtonText;
        private CurrentReading _currentChannelsReading;
        private DateTime _selectedDateTime;

        /// <summary>
        /// Converts a Fahrenheit value to Celsius, rounded to one decimal with midpoints away from
        /// zero; for example, 98.6 gives 5 × 66.6 / 9 = 37.0. It is used to turn edited °F
        /// temperature limits back into the Celsius values that are written to the device.
        /// </summary>
        public static float FahrenheitToCelsius(float input)
        {
            return (float) Math.Round(5f * (input - 32f) / 9f, 1, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The inverse of FahrenheitToCelsius, also rounded to one decimal; for example, -20 gives
        /// -36 + 32 = -4.0. Temperatures decoded from the device are treated as Celsius and pass
        /// through here only when the unit preference is Fahrenheit.
        /// </summary>
        public static float CelsiusToFahrenheit(float input)
        {
            return (float) (Math.Round(1.8 * input + 32, 1, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Starts in read-only mode with the button reading "Configure", and binds each command to
        /// its handler. No device I/O happens here; the services are resolved and read in
        /// OnNavigatedTo.
        /// </summary>
        public BleDeviceDetailPageViewModel(NavigationService navigationService,
            IUserDialogs acrDialogs,
            BluetoothService bluetoothService,
            BlePeripheralViewModel selectedPeripheral)
        {
            _acrDialog = acrDialogs;
            _navigationService = navigationService;
            _bluetoothService = bluetoothService;
            CurrentPeripheral = selectedPeripheral;
            CurrentChannelsReading = new CurrentReading();
            ConfigurationModeEnabled = false;
            ReadOnlyModeEnabled = true;
            ConfigureButtonText = "Configure";
            ConfigureCommand = new Command(SwitchToConfigurationModeOrSave);
            ReadCharacteristicCommand = new Command(ReadCharacteristicValue);
            DisconnectCommand = new Command(CloseConnection);
            CelsiusSelectedCommand = new Command(DoCelsiusSelected);
            FahrenheitSelectedCommand = new Command(DoFahrenheitSelected);
            UpdateLowHighValues = new Command<string>(DoUpdateLowHighValues);
        }

        /// <summary>
        /// Unpacks a configuration reply into ConfigInfoCharacteristic. The array needs at least 15
        /// bytes, and only the delay decode guards against a failure. Each mode is stored as an
        /// enum and then mirrored into its selection flags by the matching Update method, so that
        /// PrepareStatusByte can later rebuild the same status byte.
        /// </summary>
        private void LoadConfiguration(byte[] bytes)
        {
            // The status byte is rendered as eight binary digits, most significant bit first, so
            // index 0 is bit 7. For example, 26 gives "00011010": bits 1-0 "10" become start mode
            // "10", index 5 '0' gives WrapWhenMemoryFull, index 4 '1' gives Celsius, index 3 '1'
            // enables the alarm, and index 2 '0' gives NeverStop.
            var StatusByte = Convert.ToString(bytes[0], 2).PadLeft(8, '0');
            // Convert.ToInt32 reads the two-digit substring as a decimal number, so "00", "01",
            // "10" and "11" become "0", "1", "10" and "11". These are exactly the keys that
            // GetStartMode matches.
            ConfigInfoCharacteristic.StartModeValue =
                GetStartMode(Convert.ToInt32(StatusByte.Substring(6, 2)).ToString());
            UpdateStartModeForConfigurationMode();
            ConfigInfoCharacteristic.MemoryModeValue = GetMemoryMode(StatusByte[5].ToString());
            UpdateMemoryModeForConfigurationMode();
            ConfigInfoCharacteristic.UnitPreferenceValue = GetUnitPreference(StatusByte[4].ToString());
            UpdateUnitPreferenceForConfigurationMode();
            ConfigInfoCharacteristic.AlarmEnabled = StatusByte[3].ToString() == "1";
            ConfigInfoCharacteristic.AlarmEnabledSelected = ConfigInfoCharacteristic.AlarmEnabled;
            ConfigInfoCharacteristic.AlarmDisabledSelected = !ConfigInfoCharacteristic.AlarmEnabled;
            ConfigInfoCharacteristic.StopModeValue = GetStopMode(StatusByte[2].ToString());
            UpdateStopModeForConfigurationMode();
            var logmode1 = StatusByte[1].ToString();
            var logmode2 = StatusByte[0].ToString();

            // The delay in days is stored high byte first in bytes 1-2. It is reversed into
            // little-endian order for BitConverter and read as an unsigned 16-bit count. If
            // decoding fails, the delay falls back to 0 days.
            var delayCode = new List<byte>();
            try
            {
                delayCode.Add(bytes[2]);
                delayCode.Add(bytes[1]);
                ConfigInfoCharacteristic.DelayedDays = BitConverter.ToUInt16(delayCode.ToArray(), 0);
            }
            catch (Exception e)
            {
                ConfigInfoCharacteristic.DelayedDays = 0;
            }
            // The delay hours and minutes are one byte each and are stored as they are.
            ConfigInfoCharacteristic.DelayedHours = bytes[3];
            ConfigInfoCharacteristic.DelayedMinutes= bytes[4];


            // Byte 5 holds the logging interval's hours and byte 6 its minutes. Parsing the byte's
            // decimal text gives back the same 0-255 value.
            ConfigInfoCharacteristic.MinutesLoggingSliderValue = int.Parse(bytes[6].ToString());
            ConfigInfoCharacteristic.HoursLoggingSliderValue = int.Parse(bytes[5].ToString());

            // Each limit is a signed 16-bit count of tenths, stored high byte first. Reversing the
            // two bytes gives BitConverter its little-endian order; for example, bytes 7-8 of 0x00
            // 0xFF give 255, which is 25.5%.
            var CH1LowValue = new List<byte>();
            CH1LowValue.Add(bytes[8]);
            CH1LowValue.Add(bytes[7]);
            double ch1lval = BitConverter.ToInt16(CH1LowValue.ToArray(), 0) / 10.0;

            // Humidity limits keep a one-character "%" suffix. ValidateAlarmEntries and the save
            // path strip exactly that one character before parsing.
            ConfigInfoCharacteristic.CH1Low.Value = ch1lval + "%";
            RaisePropertyChanged("CH1Low");

            List<byte> CH1HighValue = new List<byte>();
            CH1HighValue.Add(bytes[10]);
            CH1HighValue.Add(bytes[9]);
            double ch1hval = BitConverter.ToInt16(CH1HighValue.ToArray(), 0) / 10.0;


            ConfigInfoCharacteristic.CH1High.Value = ch1hval + "%";
            RaisePropertyChanged("CH1High");

            List<byte> CH2LowValue = new List<byte>();
            CH2LowValue.Add(bytes[12]);
            CH2LowValue.Add(bytes[11]);
            // Temperature limits arrive as Celsius tenths; for example, 0xFF 0xC9 gives -55, which
            // is -5.5 °C.
            var ch2lval = BitConverter.ToInt16(CH2LowValue.ToArray(), 0) / 10.0;
            

          
            // The two-character suffix is fixed by the unit that was decoded from status bit 3
            // just above. Every later parse of a CH2 value strips those two characters.
            var unit =
            ConfigInfoCharacteristic.UnitPreferenceValue ==
                UnitOfMeasure.Fahrenheit
                ? "°F"
                : "°C";

            if (ConfigInfoCharacteristic.UnitPreferenceValue == UnitOfMeasure.Fahrenheit)
            {
                // In Fahrenheit mode the stored Celsius value is converted for display; for
                // example, -5.5 °C becomes -22 + 32 = 9.9 and shows as "9.9°F".
                ConfigInfoCharacteristic.CH2Low.Value = (CelsiusToFahrenheit((float)ch2lval)) + unit;
            
            }
            else
            {
                ConfigInfoCharacteristic.CH2Low.Value = ch2lval  + unit;
              
            }

            RaisePropertyChanged("CH2Low");

            // Bytes 13-14 hold the high temperature limit and are decoded the same way as bytes
            // 11-12.
            List<byte> CH2HighValue = new List<byte>();
            CH2HighValue.Add(bytes[14]);
            CH2HighValue.Add(bytes[13]);
            var ch2hval = BitConverter.ToInt16(CH2HighValue.ToArray(), 0) / 10.0;


            

            if (ConfigInfoCharacteristic.UnitPreferenceValue == UnitOfMeasure.Fahrenheit)
            {
                ConfigInfoCharacteristic.CH2High.Value = (CelsiusToFahrenheit((float)ch2hval)) + unit;
            
            }
            else
            {
                ConfigInfoCharacteristic.CH2High.Value = ch2hval + unit;
                
            }
            RaisePropertyChanged("CH2High");
        }


        /// <summary>
        /// Switches the displayed temperature limits from °F to °C. The guard makes a repeated tap
        /// do nothing, so a value is never converted twice.
        /// </summary>
        private void DoCelsiusSelected()
        {
            if (!ConfigInfoCharacteristic.CelsiusSelected)
            {
                // After this line the two unit flags are always opposite, and the enum follows
                // them. PrepareStatusByte and the later unit checks read the enum.
                ConfigInfoCharacteristic.CelsiusSelected = !ConfigInfoCharacteristic.CelsiusSelected;
                ConfigInfoCharacteristic.FahrenheitSelected = !ConfigInfoCharacteristic.CelsiusSelected;
                ConfigInfoCharacteristic.UnitPreferenceValue =
                   UnitOfMeasure.Celsius;

                if(ConfigInfoCharacteristic.CH2Low.Value != null)
                {
                    // The "°F" suffix is removed and the number converted; for example, "98.6°F"
                    // becomes "37°C". A value that is not a number makes float.Parse throw here.
                    ConfigInfoCharacteristic.CH2Low.Value = FahrenheitToCelsius(float.Parse(ConfigInfoCharacteristic.CH2Low.Value.Substring(0, ConfigInfoCharacteristic.CH2Low.Value.Length - 2))) + "°C";
                }

                else
                {
                    // A limit that has never been loaded falls back to 0 °C for low and 70 °C for
                    // high. The high fallback equals the upper bound that ValidateAlarmEntries
                    // accepts.
                    ConfigInfoCharacteristic.CH2Low.Value = 0 + "°C";
                }

                if(ConfigInfoCharacteristic.CH2High.Value != null)
                {
                    ConfigInfoCharacteristic.CH2High.Value = FahrenheitToCelsius(float.Parse(ConfigInfoCharacteristic.CH2High.Value.Substring(0, ConfigInfoCharacteristic.CH2High.Value.Length - 2))) + "°C";
                }
                
                else
                {
                    ConfigInfoCharacteristic.CH2High.Value = 70 + "°C";
                }

                // Raises a change for the whole characteristic, because the limits and flags
                // changed inside it rather than through setters on this view model.
                RaisePropertyChanged("ConfigInfoCharacteristic");
            }
        }

        /// <summary>
        /// Mirrors DoCelsiusSelected in the other direction: it converts the °C limit strings to °F
        /// and does nothing if Fahrenheit is already selected. Humidity limits are percentages and
        /// are left alone by both unit switches.
        /// </summary>
        private void DoFahrenheitSelected()
        {
            if (!ConfigInfoCharacteristic.FahrenheitSelected)
            {
                ConfigInfoCharacteristic.FahrenheitSelected = !ConfigInfoCharacteristic.FahrenheitSelected;
                ConfigInfoCharacteristic.CelsiusSelected = !ConfigInfoCharacteristic.FahrenheitSelected;
                ConfigInfoCharacteristic.UnitPreferenceValue =
                    UnitOfMeasure.Fahrenheit;

                // A limit not loaded yet (null) stays unset.
                if (ConfigInfoCharacteristic.CH2Low.Value != null)
                    ConfigInfoCharacteristic.CH2Low.Value = CelsiusToFahrenheit(float.Parse(ConfigInfoCharacteristic.CH2Low.Value.Substring(0, ConfigInfoCharacteristic.CH2Low.Value.Length - 2))) + "°F";
                // For example, "37°C" becomes "98.6°F".
                if (ConfigInfoCharacteristic.CH2High.Value != null)
                    ConfigInfoCharacteristic.CH2High.Value = CelsiusToFahrenheit(float.Parse(ConfigInfoCharacteristic.CH2High.Value.Substring(0, ConfigInfoCharacteristic.CH2High.Value.Length - 2))) + "°F";

                RaisePropertyChanged("ConfigInfoCharacteristic");
            }
        }

        /// <summary>
        /// Unsubscribes with the same sender type, argument type and message as OnNavigatedTo.
        /// After leaving the page, later "Config" messages no longer reach LoadConfiguration.
        /// </summary>
        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();
            MessagingCenter.Unsubscribe<string, byte[]>("BleService", "Config");
        }

        /// <summary>
        /// Subscribes first, then resolves the services, then reads. This order registers the
        /// handler before ReadCharacteristicValue asks the device to send its configuration.
        /// </summary>
        public override async void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // The handler runs whenever a string sender "BleService" sends "Config" with a byte
            // array. Its bytes go unchanged into LoadConfiguration.
            MessagingCenter.Subscribe<string, byte[]>("BleService", "Config", (sender, args) => { LoadConfiguration(args); });


            try
            {
                // The configuration characteristic sits at index 1 of the custom service, and the
                // device-info characteristic at index 0 of the other service. If either service is
                // missing, FirstOrDefault yields null and the next dereference throws into the
                // catch below.
                BleCustomService = CurrentPeripheral.Services.FirstOrDefault(arg => arg.Id == "4aeab230-9aa6-4ca8-9329-1154c1d88d51");
            
                ConfigInfoCharacteristic = BleCustomService.Characteristic[1];
                var deviceInfoService = CurrentPeripheral.Services.FirstOrDefault(arg => arg.Id == "4aeab240-9aa6-4ca8-9329-1154c1d88d51");
                DeviceInfoCharacteristic = deviceInfoService.Characteristic[0];
            }
            catch (Exception e)
            {
                // On any lookup failure the user sees the exception text. The page goes back to
                // the Bluetooth page and returns before any read, while the subscription stays in
                // place until OnNavigatedFrom.
                await _acrDialog.AlertAsync(e.Message, "Connection Error. Try Again!");
                _navigationService.GoToBluetoothPage();
                return;
            }


            ReadCharacteristicValue();
        }

        public Command ConfigureCommand { get; }
        public Command ReadCharacteristicCommand { get; }
        public Command DisconnectCommand { get; }
        public Command CelsiusSelectedCommand { get; }
        public Command FahrenheitSelectedCommand { get; }
        public Command<string> UpdateLowHighValues { get; }

        /// <summary>
        /// Handles both presses of the configure button. In read-only mode it switches to edit
        /// mode. In edit mode it confirms, validates, encodes and writes, then returns to read-only
        /// mode and navigates to the devices page. A cancelled confirmation or a failed validation
        /// leaves the page in edit mode.
        /// </summary>
        private async void SwitchToConfigurationModeOrSave()
        {
            RaisePropertyChanged("ConfigInfoCharacteristic");

            //Notify the user if the connection is terminated and leave the config page.


            if (_bluetoothService.m_gattServer.State == ConnectionState.Disconnected)
            {
                _acrDialog.Toast("Device Disconnected!");
                await _navigationService.PopAsync();
                return;
            }
            if (ReadOnlyModeEnabled)
            {
                ConfigurationModeEnabled = true;
                ReadOnlyModeEnabled = false;
                ConfigureButtonText = "Save Configurations";
                // The |= can only turn the delayed-start section on. It is cleared only at the
                // start of the save branch.
                DelayedStartVisible |= ConfigInfoCharacteristic.StartModeValue == StartMode.DelayedTimeStart;
                return;
            }
            else
            {

                // Hidden before the confirmation, so it stays hidden even when the user cancels or
                // validation fails.
                DelayedStartVisible = false;

                var continueToSave =
               await _acrDialog.ConfirmAsync(
                   "All logged data will be lost, Continue?",
                   "Warning", "OK", "Cancel");

                if (!continueToSave)
                {
                    return;
                }

                // Validation runs before anything is encoded. In Fahrenheit mode it also rewrites
                // the temperature limits as °C strings, so the values encoded below are always
                // Celsius tenths.
                if (!ValidateAlarmEntries())
                {
                    return;
                }
                //Build Config Info
                //Prepare Status Byte
                var configInfoCharacteristicBytes = new byte[16];
                // PrepareStatusByte returns the status byte as decimal text, for example "26", and
                // Convert.ToByte parses it back into the byte.
                configInfoCharacteristicBytes[0] = Convert.ToByte(PrepareStatusByte());
                // Payload layout: 0 status; 1-2 delay days, high byte first; 3 delay hours; 4
                // delay minutes; 5-6 logging interval hours and minutes; 7-14 four limits of two
                // bytes each, high byte first; 15 a fixed closing byte. The delay bytes are zero
                // unless the start mode is delayed.
                if (ConfigInfoCharacteristic.StartModeValue != StartMode.DelayedTimeStart)
                {
                    configInfoCharacteristicBytes[1] = BitConverter.GetBytes(0)[0];
                    configInfoCharacteristicBytes[2] = BitConverter.GetBytes(0)[0];
                    configInfoCharacteristicBytes[3] = BitConverter.GetBytes(0)[0];
                    configInfoCharacteristicBytes[4] = BitConverter.GetBytes(0)[0];
                }
                else
                {
                    // On a little-endian host, index 1 of GetBytes is the high byte; for example,
                    // 300 days (0x012C) gives bytes 1-2 of 0x01 0x2C. LoadConfiguration reverses
                    // them back to 300.
                    configInfoCharacteristicBytes[1] =
                        BitConverter.GetBytes(ConfigInfoCharacteristic.DelayedDays)[1];
                    configInfoCharacteristicBytes[2] =
                        BitConverter.GetBytes(ConfigInfoCharacteristic.DelayedDays)[0];
                    // Only the low byte of the hours and of the minutes is kept, so values above
                    // 255 wrap.
                    configInfoCharacteristicBytes[3] =
                        BitConverter.GetBytes(ConfigInfoCharacteristic.DelayedHours)[0];
                    configInfoCharacteristicBytes[4] =
                        BitConverter.GetBytes(ConfigInfoCharacteristic.DelayedMinutes)[0];
                }
                //Set intervals
                var hoursIntervalString =
                    Convert.ToString(ConfigInfoCharacteristic.HoursLoggingSliderValue, 2)
                        .PadLeft(8, '0');
                // Formatting to binary and parsing back returns the same number, so 15 stays 15.
                // Convert.ToByte throws OverflowException for any interval outside 0-255.
                var minutesIntervalString =
                    Convert.ToString(ConfigInfoCharacteristic.MinutesLoggingSliderValue, 2)
                        .PadLeft(8, '0');
                configInfoCharacteristicBytes[5] = Convert.ToByte(Convert.ToInt32(hoursIntervalString, 2));
                configInfoCharacteristicBytes[6] = Convert.ToByte(Convert.ToInt32(minutesIntervalString, 2));
                // Thresholds are considered to be 16 bit signed int with 0.1 resolution. 
                // Thresholds have value*10.
                var ch1LowValue =
                    BitConverter.GetBytes((Int16)(float.Parse(ConfigInfoCharacteristic.CH1Low.Value.Substring(0, ConfigInfoCharacteristic.CH1Low.Value.Length - 1)) * 10));
                configInfoCharacteristicBytes[7] = ch1LowValue[1];
                configInfoCharacteristicBytes[8] = ch1LowValue[0];
                var ch1HighValue =
                   BitConverter.GetBytes((Int16)(float.Parse(ConfigInfoCharacteristic.CH1High.Value.Substring(0, ConfigInfoCharacteristic.CH1High.Value.Length - 1)) * 10));
                configInfoCharacteristicBytes[9] = ch1HighValue[1];
                configInfoCharacteristicBytes[10] = ch1HighValue[0];
                // Temperature limits strip two suffix characters. Negative values keep two's
                // complement, so -5.5 becomes -55, which is written as 0xFF 0xC9.
                var ch2LowValue =
                   BitConverter.GetBytes((Int16)(float.Parse(ConfigInfoCharacteristic.CH2Low.Value.Substring(0, ConfigInfoCharacteristic.CH2Low.Value.Length - 2)) * 10));
                configInfoCharacteristicBytes[11] = ch2LowValue[1];
                configInfoCharacteristicBytes[12] = ch2LowValue[0];
                var ch2HighValue =
                    BitConverter.GetBytes((Int16)(float.Parse(ConfigInfoCharacteristic.CH2High.Value.Substring(0, ConfigInfoCharacteristic.CH2High.Value.Length - 2)) * 10));
                configInfoCharacteristicBytes[13] = ch2HighValue[1];
                configInfoCharacteristicBytes[14] = ch2HighValue[0];
                configInfoCharacteristicBytes[15] = BitConverter.GetBytes(0xCC)[0];

                //Config COmmand

                var firstByte = BitConverter.GetBytes(0x40)[0];
                // The command ends with the same fixed byte as the payload's last byte.
                var secondByte = BitConverter.GetBytes(0xCC)[0];
                var configCMD = BitConverter.GetBytes(0x00)[0];

                // Each date and time part except the year keeps only its low byte. The year is
                // split into two bytes and sent high byte first.
                var minute = BitConverter.GetBytes(DateTime.Now.Minute)[0];
                var hour = BitConverter.GetBytes(DateTime.Now.Hour)[0];
                var day = BitConverter.GetBytes(DateTime.Now.Day)[0];
                
                var month = BitConverter.GetBytes(DateTime.Now.Month)[0];
                var year = BitConverter.GetBytes(DateTime.Now.Year)[0];
                var year2 = BitConverter.GetBytes(DateTime.Now.Year)[1];
                // Command layout: a leading byte, year high, year low, month, day, hour, minute, a
                // zero command byte, and a closing byte (nine bytes in all), taken from the
                // phone's local clock.
                List<byte> ConfigCommandBytes = new List<byte>();
                ConfigCommandBytes.Add(firstByte);
                ConfigCommandBytes.Add(year2);
                ConfigCommandBytes.Add(year);
                ConfigCommandBytes.Add(month);
                ConfigCommandBytes.Add(day);
                ConfigCommandBytes.Add(hour);
                ConfigCommandBytes.Add(minute);
                ConfigCommandBytes.Add(configCMD);
                ConfigCommandBytes.Add(secondByte);

                 // The command is written before the payload, and each write is awaited, so the
                 // two never overlap on the characteristic.
                 await _bluetoothService.WriteCharacteristics(BleCustomService.Guid,
                    ConfigInfoCharacteristic.Id, ConfigCommandBytes.ToArray());

                await
                    _bluetoothService.WriteCharacteristics(BleCustomService.Guid,
                        ConfigInfoCharacteristic.Id, configInfoCharacteristicBytes);

                // The page returns to read-only mode only after both writes have completed.
                ConfigureButtonText = "Configure";
                ConfigurationModeEnabled = false;
                ReadOnlyModeEnabled = true;
                await _acrDialog.AlertAsync("", "Configuration saved successfully!", "OK");
               _navigationService.GoToDevices();
            }
        }

        /// <summary>
        /// Checks that each limit string, minus its suffix, parses as a float. CH1 low must be at
        /// least 0, CH1 high at most 100, CH2 low at least -20 °C and CH2 high at most 70 °C. Each
        /// low limit is checked only against its lower bound and each high limit only against its
        /// upper bound, and the first failing check shows an alert and returns false.
        /// </summary>
        private bool ValidateAlarmEntries()
        {
            float value;
            // TryParse runs before the Parse calls below so that text that is not a number ends in
            // an alert instead of an exception. A null value, or one shorter than its suffix,
            // still throws in Substring.
            bool res1 = float.TryParse(ConfigInfoCharacteristic.CH1Low.Value.Substring(0, ConfigInfoCharacteristic.CH1Low.Value.Length - 1), out value);
            bool res2 = float.TryParse(ConfigInfoCharacteristic.CH1High.Value.Substring(0, ConfigInfoCharacteristic.CH1High.Value.Length - 1), out value);
            bool res3 = float.TryParse(ConfigInfoCharacteristic.CH2Low.Value.Substring(0, ConfigInfoCharacteristic.CH2Low.Value.Length - 2), out value);
            bool res4 = float.TryParse(ConfigInfoCharacteristic.CH2High.Value.Substring(0, ConfigInfoCharacteristic.CH2High.Value.Length - 2), out value);
            if (!res1 || !res2 || !res3 || !res4)
            {
                _acrDialog.AlertAsync(StringResources.GeneralErrorTitle, "Alarm value is not valid", "OK");
                return false;
            }
            if (float.Parse(ConfigInfoCharacteristic.CH1Low.Value.Substring(0 , ConfigInfoCharacteristic.CH1Low.Value.Length - 1)) < 0)
            {
                _acrDialog.AlertAsync(StringResources.GeneralErrorTitle, "Ch1 Low value not valid", "OK");
                return false;
            }
            if (float.Parse(ConfigInfoCharacteristic.CH1High.Value.Substring(0, ConfigInfoCharacteristic.CH1High.Value.Length - 1)) > 100)
            {
                _acrDialog.AlertAsync(StringResources.GeneralErrorTitle, "Ch1 High value not valid", "OK");
                return false;
            }

            // In Fahrenheit mode the bounds are compared in Celsius; for example, "-4°F" converts
            // to -20 and passes the low check. Only when both checks pass are the strings replaced
            // with Celsius text, and the checks after this block then see °C values.
            if(ConfigInfoCharacteristic.UnitPreferenceValue == UnitOfMeasure.Fahrenheit)
            {
                float celsiusLow = FahrenheitToCelsius(float.Parse(ConfigInfoCharacteristic.CH2Low.Value.Substring(0, ConfigInfoCharacteristic.CH2Low.Value.Length - 2)));

                if(celsiusLow < -20)
                {
                    _acrDialog.AlertAsync(StringResources.GeneralErrorTitle, "Ch2 Low value not valid", "OK");
                    return false;
                }

                float celsiusHigh = FahrenheitToCelsius(float.Parse(ConfigInfoCharacteristic.CH2High.Value.Substring(0, ConfigInfoCharacteristic.CH2High.Value.Length - 2)));

                if (celsiusHigh > 70)
                {
                    _acrDialog.AlertAsync(StringResources.GeneralErrorTitle, "Ch2 High value not valid", "OK");
                    return false;
                }

                ConfigInfoCharacteristic.CH2Low.Value = celsiusLow + "°C";
                ConfigInfoCharacteristic.CH2High.Value = celsiusHigh + "°C";
            }

            // In Celsius mode these are the first checks on the temperature limits. After a
            // Fahrenheit conversion they repeat the same bounds on the rewritten values.
            if (float.Parse(ConfigInfoCharacteristic.CH2Low.Value.Substring(0, ConfigInfoCharacteristic.CH2Low.Value.Length - 2)) < -20)
            {
                _acrDialog.AlertAsync(StringResources.GeneralErrorTitle, "Ch2 Low value not valid", "OK");
                return false;
            }
            if (float.Parse(ConfigInfoCharacteristic.CH2High.Value.Substring(0, ConfigInfoCharacteristic.CH2High.Value.Length - 2)) > 70)
            {
                _acrDialog.AlertAsync(StringResources.GeneralErrorTitle, "Ch2 High value not valid", "OK");
                return false;
            }
          
            return true;
        }

        /// <summary>
        /// Copies the selection flags into the enums and then packs them into a string of eight
        /// binary digits. The result is returned as decimal text, which the save path converts to a
        /// byte.
        /// </summary>
        private string PrepareStatusByte()
        {
            // The three start checks run in order, so if more than one flag is set, delayed beats
            // push-button, which beats immediate. With no flag set, the enum keeps the value
            // loaded from the device.
            if (ConfigInfoCharacteristic.ImmediateSelected)
            {
                ConfigInfoCharacteristic.StartModeValue = StartMode.ImmediateStart;
            }

            if (ConfigInfoCharacteristic.PushButtonStartSelected)
            {
                ConfigInfoCharacteristic.StartModeValue =
                    StartMode.PushButtonStart;
            }

            if (ConfigInfoCharacteristic.DelayedStartSelected)
            {
                ConfigInfoCharacteristic.StartModeValue =
                    StartMode.DelayedTimeStart;
            }

            // Stop, memory and unit come from single flags, so an unset flag falls to
            // PushButtonStop, StopWhenMemoryFull or Celsius.
            ConfigInfoCharacteristic.StopModeValue = ConfigInfoCharacteristic.NeverStopSelected
                ? StopMode.NeverStop
                : StopMode.PushButtonStop;
            ConfigInfoCharacteristic.MemoryModeValue = ConfigInfoCharacteristic.WrapWhenFullSelected
                ? MemoryMode.WrapWhenMemoryFull
                : MemoryMode.StopWhenMemoryFull;
            ConfigInfoCharacteristic.UnitPreferenceValue = ConfigInfoCharacteristic.FahrenheitSelected
                ? UnitOfMeasure.Fahrenheit
                : UnitOfMeasure.Celsius;
            ConfigInfoCharacteristic.AlarmEnabled = ConfigInfoCharacteristic.AlarmEnabledSelected;

            // These are the two-bit codes that LoadConfiguration reads from bits 1-0. Any start
            // mode outside the three known ones is written as "11".
            string StartModeBits = "";
            switch (ConfigInfoCharacteristic.StartModeValue)
            {
                case StartMode.ImmediateStart:
                    StartModeBits = "00";
                    break;
                case StartMode.PushButtonStart:
                    StartModeBits = "01";
                    break;
                case StartMode.DelayedTimeStart:
                    StartModeBits = "10";
                    break;
                default:
                    StartModeBits = "11";
                    break;
            }
            var AlarmEnableBit =
               ConfigInfoCharacteristic.AlarmEnabled ? "1" : "0";
            // The bits are built in the order that LoadConfiguration reads them: two leading
            // zeros, stop, alarm, unit, memory, then two start bits. For example, enum values 0,
            // alarm "1", 1, 0 and start "10" give "00011010", which is 26.
            return Convert.ToInt32("00" + (int)ConfigInfoCharacteristic.StopModeValue + AlarmEnableBit + (int)ConfigInfoCharacteristic.UnitPreferenceValue + (int)ConfigInfoCharacteristic.MemoryModeValue + StartModeBits, 2).ToString();
        }

        /// <summary>
        /// Delegates to the Bluetooth service and is bound to DisconnectCommand.
        /// </summary>
        public async void CloseConnection()
        {
            await _bluetoothService.CloseConnection();
        }
        /// <summary>
        /// Sends the configuration read command, which the "Config" subscription answers through
        /// LoadConfiguration, then reads the device-info service directly to fill battery, serial
        /// number and current readings. Only a GattException is caught, and it is shown as a toast.
        /// </summary>
        public async void ReadCharacteristicValue()
        {
            try
            {
                //using Config Info Characteristic
                //read Status value

                var firstByte = BitConverter.GetBytes(0x80)[0];
                // The request is four fixed bytes and ends with the same closing byte that the
                // save path uses.
                var secondByte = BitConverter.GetBytes(0x31)[0];
                var configCMD = BitConverter.GetBytes(0x0B)[0];
                var thirdByte = BitConverter.GetBytes(0xCC)[0];

                List<byte> ConfigCommandBytes = new List<byte>();
                ConfigCommandBytes.Add(firstByte);
                ConfigCommandBytes.Add(secondByte);
                ConfigCommandBytes.Add(configCMD);
                ConfigCommandBytes.Add(thirdByte);

                

               // The channel and sender names passed here are the same "Config" and "BleService"
               // pair that OnNavigatedTo subscribes to.
               _bluetoothService.Notify(BleCustomService.Guid, ConfigInfoCharacteristic.Id,"Config","BleService");

                
                // The same four-byte command is written twice in a row, and each write is awaited
                // before the next step.
                await _bluetoothService.WriteCharacteristics(BleCustomService.Guid,
                    ConfigInfoCharacteristic.Id, ConfigCommandBytes.ToArray());

                await _bluetoothService.WriteCharacteristics(BleCustomService.Guid,
                    ConfigInfoCharacteristic.Id, ConfigCommandBytes.ToArray());

                // The device-info service is looked up again rather than taken from
                // DeviceInfoCharacteristic. A missing service gives null to ReadCharacteristics.
                var deviceInfoService = CurrentPeripheral.Services
                    .FirstOrDefault(arg => arg.Id == "4aeab240-9aa6-4ca8-9329-1154c1d88d51");

                var deviceInfoCharacteristicBytes =
                    await _bluetoothService.ReadCharacteristics(deviceInfoService);

                // Device-info layout: 0-1 humidity tenths, 2-3 signed temperature tenths, 4
                // battery percent, 5-8 serial number high byte first, 9 channel kind. Byte 4 is
                // shown as it is, for example 87 as "87%".
                Battery = deviceInfoCharacteristicBytes[4]+"%";
                // The four serial bytes are reversed for BitConverter; for example, 00 00 30 39
                // becomes 12345.
                var serialList = new List<byte>();
                serialList.Add(deviceInfoCharacteristicBytes[8]);
                serialList.Add(deviceInfoCharacteristicBytes[7]);
                serialList.Add(deviceInfoCharacteristicBytes[6]);
                serialList.Add(deviceInfoCharacteristicBytes[5]);
                SerialNum = BitConverter.ToInt32(serialList.ToArray(), 0).ToString();
                // Kind 2 fills both humidity and temperature, and kind 1 fills temperature only.
                // Any other value leaves the readings as they were, although battery and serial
                // number were already set.
                if (deviceInfoCharacteristicBytes[9] == 2)
                {
                    // Each byte becomes two hex digits, and PadLeft keeps a byte such as 0x05 as
                    // "05". For example, 0x02 0x1C gives "021c", which is 540, or 54.0%.
                    float Humval =
                       Convert.ToInt32(Convert.ToString(deviceInfoCharacteristicBytes[0], 16).PadLeft(2, '0') +
                                       Convert.ToString(deviceInfoCharacteristicBytes[1], 16).PadLeft(2, '0'), 16) / 10.0f;
                    CurrentChannelsReading.Humidity = Humval + "%";

                    // Set to true when the device reports both channels and to false when it
                    // reports temperature only.
                    HideHumiditySetting = true;

                    // Temperature is signed (two's complement), so 0xFF 0x38 is -20.0.
                    float tempVal =
                       (short)Convert.ToInt32(Convert.ToString(deviceInfoCharacteristicBytes[2], 16).PadLeft(2, '0') +
                                       Convert.ToString(deviceInfoCharacteristicBytes[3], 16).PadLeft(2, '0'), 16) / 10.0f;

                    var unit = ConfigInfoCharacteristic.UnitPreferenceValue ==
                                UnitOfMeasure.Fahrenheit
                                ? "°F"
                                : "°C";

                    CurrentChannelsReading.Humidity = Humval + "%";
                    if (ConfigInfoCharacteristic.UnitPreferenceValue == UnitOfMeasure.Fahrenheit)
                    {
                        CurrentChannelsReading.Temperature = (CelsiusToFahrenheit(tempVal)) + unit;
                    }
                    else
                    {
                        CurrentChannelsReading.Temperature = tempVal + unit;
                    }
                    RaisePropertyChanged("CurrentChannelsReading");
                }
                if (deviceInfoCharacteristicBytes[9] == 1)
                {
                    // The short cast reinterprets the 16-bit value as signed before it is divided
                    // by 10, just as in the two-channel branch.
                    float temVal =
                      (short)Convert.ToInt32(Convert.ToString(deviceInfoCharacteristicBytes[2], 16).PadLeft(2, '0') +
                                      Convert.ToString(deviceInfoCharacteristicBytes[3], 16).PadLeft(2, '0'), 16) / 10.0f;
                    HideHumiditySetting = false;
                    var unit = ConfigInfoCharacteristic.UnitPreferenceValue ==
                        UnitOfMeasure.Fahrenheit
                        ? "°F"
                        : "°C";
                    if (ConfigInfoCharacteristic.UnitPreferenceValue == UnitOfMeasure.Fahrenheit)
                    {
                        CurrentChannelsReading.Temperature = (CelsiusToFahrenheit(temVal)) + unit;
                    }
                    else
                    {
                        CurrentChannelsReading.Temperature = temVal + unit;
                    }
                    RaisePropertyChanged("CurrentChannelsReading");
                }
            }
            catch (GattException ex)
            {
                // The exception text is shown as a toast and the page stays where it is.
                _acrDialog.Toast(ex.ToString());
            }
        }

        /// <summary>
        /// Marks exactly one limit as the target for the next prompt result by clearing all four
        /// flags first. A key it does not know leaves none selected, so OnResult then changes
        /// nothing.
        /// </summary>
        private void SetSelectedChannel(string channelLimitKey)
        {
            ConfigInfoCharacteristic.CH1Low.Selected = false;
            ConfigInfoCharacteristic.CH1High.Selected = false;
            ConfigInfoCharacteristic.CH2Low.Selected = false;
            ConfigInfoCharacteristic.CH2High.Selected = false;
            switch(channelLimitKey)
            {
                case "Humidity*Low":
                    ConfigInfoCharacteristic.CH1Low.Selected = true;
                    break;
                case "Humidity*High":
                    ConfigInfoCharacteristic.CH1High.Selected = true;
                    break;
                case "Temperature*Low":
                    ConfigInfoCharacteristic.CH2Low.Selected = true;
                    break;
                case "Temperature*High":
                    ConfigInfoCharacteristic.CH2High.Selected = true;
                    break;

                default:                   
                    Log.Trace("Error");
                    break;
            }
        }

        /// <summary>
        /// Opens a text prompt for one limit. The key has the form channel*limit, so
        /// "Temperature*High" shows the message "High Temperature". A key without '*' throws on
        /// Split()[1] before any limit is selected.
        /// </summary>
        private void DoUpdateLowHighValues(string channelLimitKey)
        {
            var config = new PromptConfig();
            config.Title = "Enter new value";           
            config.Message = channelLimitKey.Split('*')[1] + " " + channelLimitKey.Split('*')[0];
            // The target limit is selected before the prompt opens, because OnResult decides which
            // value to change only from these flags.
            SetSelectedChannel(channelLimitKey);
           
            config.IsCancellable = true;
            // A new PromptConfig is built on each call, so OnResult is attached once for each
            // prompt.
            config.OnAction += OnResult;

            _acrDialog.Prompt(config);

        }

        /// <summary>
        /// Stores the entered text with the suffix for the selected limit. The text is not checked
        /// here; ValidateAlarmEntries checks it when the configuration is saved.
        /// </summary>
        private void OnResult(PromptResult promptResult) 
        {
            try
            {
                if (promptResult.Ok)
                {
                    if (ConfigInfoCharacteristic.CH1Low.Selected == true)
                    {
                        ConfigInfoCharacteristic.CH1Low.Value = promptResult.Text + "%";
                        RaisePropertyChanged("CH1Low");
                    }
                    if (ConfigInfoCharacteristic.CH1High.Selected == true)
                    {
                        ConfigInfoCharacteristic.CH1High.Value = promptResult.Text + "%";
                        RaisePropertyChanged("CH1High");
                    }

                    // A temperature entry takes the unit currently selected, so a number typed in
                    // Fahrenheit mode is stored as °F and converted to Celsius only during
                    // validation.
                    var unit = ConfigInfoCharacteristic.UnitPreferenceValue ==
                        UnitOfMeasure.Fahrenheit
                        ? "°F"
                        : "°C";

                    if (ConfigInfoCharacteristic.CH2Low.Selected == true)
                    {
                        ConfigInfoCharacteristic.CH2Low.Value = promptResult.Text + unit;
                        RaisePropertyChanged("CH2Low");
                    }
                    if (ConfigInfoCharacteristic.CH2High.Selected == true)
                    {
                        ConfigInfoCharacteristic.CH2High.Value = promptResult.Text + unit;
                        RaisePropertyChanged("CH2High");
                    }
                }
            }
            catch (Exception ex)
            {
                //Do Nothing
            }
        }


        /// <summary>
        /// Set once by the constructor. Its Services list is what OnNavigatedTo and
        /// ReadCharacteristicValue search by ID.
        /// </summary>
        public BlePeripheralViewModel CurrentPeripheral
        {
            get => _currentPeripheral;
            set => SetProperty(ref _currentPeripheral, value);
        }

        /// <summary>
        /// Its Guid is the service argument for every write to and notification from the
        /// configuration characteristic.
        /// </summary>
        public BleGattServiceViewModel BleCustomService
        {
            get => _bleCustomService;
            set => SetProperty(ref _bleCustomService, value);
        }

        /// <summary>
        /// Days, Hours and Minutes raise change notifications through SetProperty, but the delay
        /// that is saved comes from ConfigInfoCharacteristic, not from these values.
        /// </summary>
        public int Days
        {
            get => _days;
            set => SetProperty(ref _days, value);
        }
        public int Hours
        {
            get => _hours;
            set => SetProperty(ref _hours, value);
        }
        public int Minutes
        {
            get => _minutes;
            set => SetProperty(ref _minutes, value);
        }
        public string SerialNum
        {
            get => _serialNum;
            set => SetProperty(ref _serialNum, value);
        }
        public string ActiveAlarmValue
        {
            get => _activeAlarmValue;
            set => SetProperty(ref _activeAlarmValue, value);
        }
       
        public string Battery
        {
            get => _battery;
            set => SetProperty(ref _battery, value);
        }
        /// <summary>
        /// Controls whether the delayed-start fields are shown. The edit press can only turn it on,
        /// and the save press turns it off.
        /// </summary>
        public bool DelayedStartVisible
        {
            get => _delayedStartVisible;
            set => SetProperty(ref _delayedStartVisible, value);
        }

        /// <summary>
        /// ConfigurationModeEnabled and ReadOnlyModeEnabled always change together and stay
        /// opposite, starting as false and true.
        /// </summary>
        public bool ConfigurationModeEnabled
        {
            get => _configurationModeEnabled;
            set => SetProperty(ref _configurationModeEnabled, value);
        }
        public bool ReadOnlyModeEnabled
        {
            get => _readOnlyModeEnabled;
            set => SetProperty(ref _readOnlyModeEnabled, value);
        }

        public bool HideHumiditySetting
        {
            get => _hideHumiditySetting;
            set => SetProperty(ref _hideHumiditySetting, value);
        }
        public string ConfigureButtonText
        {
            get => _configureButtonText;
            set => SetProperty(ref _configureButtonText, value);
        }
        /// <summary>
        /// The readings object is changed in place, so ReadCharacteristicValue raises the change
        /// for this name itself.
        /// </summary>
        public CurrentReading CurrentChannelsReading
        {
            get => _currentChannelsReading;
            set => SetProperty(ref _currentChannelsReading, value);
        }
        public BleGattCharacteristicViewModel DeviceInfoCharacteristic
        {
            get => _deviceInfoCharacteristic;
            set => SetProperty(ref _deviceInfoCharacteristic, value);
        }

        /// <summary>
        /// Holds the limits, modes and selection flags that LoadConfiguration fills, the edit
        /// handlers change and the save path encodes.
        /// </summary>
        public BleGattCharacteristicViewModel ConfigInfoCharacteristic
        {
            get => _configInfoCharacteristic;
            set => SetProperty(ref _configInfoCharacteristic, value);
        }

        /// <summary>
        /// Sets exactly one of the two memory flags for a known mode, and neither flag for any
        /// other value. PrepareStatusByte reads WrapWhenFullSelected back.
        /// </summary>
        private void UpdateMemoryModeForConfigurationMode()
        {
            switch (ConfigInfoCharacteristic.MemoryModeValue)
            {
                case MemoryMode.WrapWhenMemoryFull:
                    ConfigInfoCharacteristic.WrapWhenFullSelected = true;
                    ConfigInfoCharacteristic.StopWhenFullSelected = false;
                    break;
                case MemoryMode.StopWhenMemoryFull:
                    ConfigInfoCharacteristic.WrapWhenFullSelected = false;
                    ConfigInfoCharacteristic.StopWhenFullSelected = true;
                    break;
                default:
                    ConfigInfoCharacteristic.WrapWhenFullSelected = false;
                    ConfigInfoCharacteristic.StopWhenFullSelected = false;
                    break;
            }
        }

        /// <summary>
        /// Sets exactly one start flag for each of the three start modes. Undefined and unknown
        /// values clear all three, so the save keeps the stored enum unless the user picks a mode.
        /// </summary>
        private void UpdateStartModeForConfigurationMode()
        {
            switch (ConfigInfoCharacteristic.StartModeValue)
            {
                case StartMode.ImmediateStart:
                    ConfigInfoCharacteristic.ImmediateSelected = true;
                    ConfigInfoCharacteristic.PushButtonStartSelected = false;
                    ConfigInfoCharacteristic.DelayedStartSelected = false;
                    break;
                case StartMode.PushButtonStart:
                    ConfigInfoCharacteristic.ImmediateSelected = false;
                    ConfigInfoCharacteristic.PushButtonStartSelected = true;
                    ConfigInfoCharacteristic.DelayedStartSelected = false;
                    break;
                case StartMode.DelayedTimeStart:
                    ConfigInfoCharacteristic.ImmediateSelected = false;
                    ConfigInfoCharacteristic.PushButtonStartSelected = false;
                    ConfigInfoCharacteristic.DelayedStartSelected = true;
                    break;
                case StartMode.Undefined:
                    ConfigInfoCharacteristic.ImmediateSelected = false;
                    ConfigInfoCharacteristic.PushButtonStartSelected = false;
                    ConfigInfoCharacteristic.DelayedStartSelected = false;
                    break;
                default:
                    ConfigInfoCharacteristic.ImmediateSelected = false;
                    ConfigInfoCharacteristic.PushButtonStartSelected = false;
                    ConfigInfoCharacteristic.DelayedStartSelected = false;
                    break;
            }
        }

        /// <summary>
        /// Stop modes map to two flags in the same way. PrepareStatusByte reads only
        /// NeverStopSelected.
        /// </summary>
        private void UpdateStopModeForConfigurationMode()
        {
            switch (ConfigInfoCharacteristic.StopModeValue)
            {
                case StopMode.NeverStop:
                    ConfigInfoCharacteristic.NeverStopSelected = true;
                    ConfigInfoCharacteristic.PushButtonStopSelected = false;
                    break;
                case StopMode.PushButtonStop:
                    ConfigInfoCharacteristic.NeverStopSelected = false;
                    ConfigInfoCharacteristic.PushButtonStopSelected = true;
                    break;
                default:
                    ConfigInfoCharacteristic.NeverStopSelected = false;
                    ConfigInfoCharacteristic.PushButtonStopSelected = false;
                    break;
            }
        }

        /// <summary>
        /// Keeps the unit flags in step with the decoded unit. The DoCelsiusSelected and
        /// DoFahrenheitSelected guards rely on these flags.
        /// </summary>
        private void UpdateUnitPreferenceForConfigurationMode()
        {
            switch (ConfigInfoCharacteristic.UnitPreferenceValue)
            {
                case UnitOfMeasure.Fahrenheit:
                    ConfigInfoCharacteristic.FahrenheitSelected = true;
                    ConfigInfoCharacteristic.CelsiusSelected = false;
                    break;
                case UnitOfMeasure.Celsius:
                    ConfigInfoCharacteristic.FahrenheitSelected = false;
                    ConfigInfoCharacteristic.CelsiusSelected = true;
                    break;
                default:
                    ConfigInfoCharacteristic.FahrenheitSelected = false;
                    ConfigInfoCharacteristic.CelsiusSelected = false;
                    break;
            }
        }

        /// <summary>
        /// Takes the decimal text of the two start bits. "10" and "11" arrive as two characters
        /// because LoadConfiguration reads the bits "10" and "11" as decimal numbers. Any other
        /// input falls back to immediate start.
        /// </summary>
        private StartMode GetStartMode(string v)
        {
            switch (v)
            {
                case "0":
                    return StartMode.ImmediateStart;
                case "1":
                    return StartMode.PushButtonStart;
                case "10":
                    return StartMode.DelayedTimeStart;
                case "11":
                    return StartMode.Undefined;
                default:
                    return StartMode.ImmediateStart;
            }
        }
        /// <summary>
        /// Receives a single bit as text: "0" maps to NeverStop and anything else to
        /// PushButtonStop.
        /// </summary>
        private StopMode GetStopMode(string v)
        {
            switch (v)
            {
                case "0":
                    return StopMode.NeverStop;
                default:
                    return StopMode.PushButtonStop;
            }
        }
        /// <summary>
        /// A "0" bit maps to wrap-when-full and anything else to stop-when-full.
        /// </summary>
        private MemoryMode GetMemoryMode(string v)
        {
            switch (v)
            {
                case "0":
                    return MemoryMode.WrapWhenMemoryFull;
                default:
                    return MemoryMode.StopWhenMemoryFull;
            }
        }
        /// <summary>
        /// A "0" bit maps to Fahrenheit and anything else to Celsius. This choice sets the suffix
        /// on every temperature limit loaded afterwards.
        /// </summary>
        private UnitOfMeasure GetUnitPreference(string v)
        {
            switch (v)
            {
                case "0":
                    return UnitOfMeasure.Fahrenheit;
                default:
                    return UnitOfMeasure.Celsius;
            }
        }

        /// <summary>
        /// Raises a change notification through SetProperty like the other properties. Nothing in
        /// this class reads it.
        /// </summary>
        public DateTime SelectedDateTime { get => _selectedDateTime; set => SetProperty(ref _selectedDateTime, value); }
    }
  
}
