/*
 * Pulls a logged trip from a Bluetooth LE device and saves it as a new trip. On navigation it
 * reads an info characteristic and a configuration characteristic to fill CachedTrip.Trip with
 * model, serial number, alarm flag, logging interval and channel limits. It then turns on
 * notifications and writes a four-byte request. Each notified packet arrives through
 * MessagingCenter and is routed by its first byte into data points, alarms, a run-time summary or
 * the end of the transfer, which copies the collected lists into the trip. The user then names the
 * trip, and the save command sends it to the data service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System.Windows.Input;
using Acr.UserDialogs;
using Common.Xamarin.Utils;
using DeviceCloud.Domain;
using Xamarin.Forms;
using BridaRa.Services;
using Common.Xamarin.Device.Model;

namespace BridaRa.ViewModels
{
	/// <summary>
	/// Builds the shared CachedTrip.Trip that other pages also see. The packet handlers read
	/// DeviceModelId, SerialNumber, AccountId and LoggingInterval from it, so those must be set
	/// before any packet arrives.
	/// </summary>
	public class BluetoothTripUploadPageViewModel : BaseViewModel
    {
        #region Services

        readonly NavigationService _navigationService;
        readonly IAuthenticationService _authenticationService;
        readonly BluetoothService _bluetoothService;
        readonly IDataService _dataService;
        readonly IUserDialogs _dialogService;

        #endregion

        /// <summary>
        /// Counts sample sets parsed so far: one per 0x00 packet and four per 0x01 packet. It
        /// drives the progress figures and is compared with the device's announced total when the
        /// end packet arrives.
        /// </summary>
        int count;

        #region Constructor

        /// <summary>
        /// Nothing here talks to the device. The selected peripheral is kept for OnNavigatedTo,
        /// which looks up its services by id.
        /// </summary>
        public BluetoothTripUploadPageViewModel(NavigationService navigationService,
                                                IAuthenticationService authenticationService,
                                                IDataService dataService,
                                                IUserDialogs dialogService,
                                                BluetoothService bluetoothService,
                                                BlePeripheralViewModel selectedPeripheral)
        {
            _navigationService = navigationService;
            _authenticationService = authenticationService;
            _dataService = dataService;
            _dialogService = dialogService;

            HeaderTitle = "Export Trip";
            FoundDevices = new ObservableCollection<BlePeripheralViewModel>();

             _bluetoothService = bluetoothService;

            StartUploadingDataCommand = new Command(UploadData);

            DataPointsPackets = new List<DeviceDataVm>();
            AlarmPackets = new List<Common.Xamarin.Device.Alarm.DeviceAlarmViewModel>();
            
            UploadedDataCount = "0 packets uploaded";

            // GrabLocations is async void, so the constructor returns before Locations is filled;
            // the list shows up later through its change notification.
            GrabLocations();

            IsBusy = false;
            SelectedBlePeripheral = selectedPeripheral;
            StatusText = "";
            StartUploading = false;
        }


		#endregion

        /// <summary>
        /// As an async void override, the awaited reads below finish after the caller has returned,
        /// and their exceptions are not passed back to it.
        /// </summary>
        public override async void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            NextButtonEnabled = false;
            
            //Subscribe to Messanging centers
            MessagingCenter.Subscribe<string, string>("BleService", "Error", (sender, arg) =>
            {
                // Errors raised by the Bluetooth service show as an alert titled with the sender;
                // the alert is not awaited.
                _dialogService.AlertAsync(arg, sender);
            });

            // These keys match the names that ReadData passes to Notify, so every notified packet
            // runs UpdateTripDataAndEvents. The subscription is made before ReadData so no early
            // packet is missed.
            MessagingCenter.Subscribe<string, byte[]>("BleService", "TripData", (sender, args) =>
            {
                StatusText = "Fetching Data from Device";
                StartUploading = true;
                UpdateTripDataAndEvents(args);
            });

            // FirstOrDefault yields null if the peripheral lacks this service id.
            BleCustomService = SelectedBlePeripheral.Services.FirstOrDefault(arg => arg.Id == "4aeab230-9aa6-4ca8-9329-1154c1d88d51");

            // Characteristics are taken by position in the service's list: index 0 receives
            // notifications and index 1 takes request writes.
            ReadingCharacteristic = BleCustomService.Characteristic[0];
            ConfigInfoCharacteristic = BleCustomService.Characteristic[1];

            // UpdateDeviceInfoForTrip sets the model, serial number and logging interval that the
            // packet parser reads, so it must finish before ReadData starts the transfer.
            await UpdateDeviceInfoForTrip(SelectedBlePeripheral);
            await ReadData();
        }

        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();

            // Both subscriptions are removed here, so a later visit does not stack duplicate
            // handlers.
            MessagingCenter.Unsubscribe<string, string>("BleService", "Error");
            MessagingCenter.Unsubscribe<string, byte[]>("BleService", "TripData");

            // The connection closes in the background; navigation does not wait for it.
            Task.Run(async () => await _bluetoothService.CloseConnection());
        }

        /// <summary>
        /// Reads two characteristics and writes into CachedTrip.Trip: model and serial number from
        /// the info service, then alarm flag, logging interval and channel settings from the
        /// configuration bytes.
        /// </summary>
        public async Task UpdateDeviceInfoForTrip(BlePeripheralViewModel Peripheral)
        {
            var infoService = Peripheral.Services.FirstOrDefault(arg => arg.Id == "4aeab240-9aa6-4ca8-9329-1154c1d88d51");
            var infoCharacteristic = await _bluetoothService.ReadCharacteristics(infoService);

            // Byte 9 picks the model: 0x02 selects the CC6537 entry and any other value selects
            // CC6535. If that entry is missing the first listed model is used, and First throws
            // when the list is empty.
            if (infoCharacteristic[9] == 0x02)
            {
                var CC6537Model = _dataService.DeviceModels.FirstOrDefault(arg => arg.Model == "CC6537");
                if (CC6537Model != null)
                    CachedTrip.Trip.DeviceModelId = CC6537Model.Id;
               else
                   CachedTrip.Trip.DeviceModelId = _dataService.DeviceModels.First().Id;
            }
            else
            {
                var CC6535Model = _dataService.DeviceModels.FirstOrDefault(arg => arg.Model == "CC6535");
                if (CC6535Model != null)
                    CachedTrip.Trip.DeviceModelId = CC6535Model.Id;
               else
                   CachedTrip.Trip.DeviceModelId = _dataService.DeviceModels.First().Id;
            }

            // Bytes 5 to 8 are added in reverse, so on a little-endian platform byte 5 is the most
            // significant. Example: bytes 5..8 = 00 00 01 02 gives 0x00000102, stored as "258".
            var serialNumber = new  List<byte>();
            serialNumber.Add(infoCharacteristic[8]);
            serialNumber.Add(infoCharacteristic[7]);
            serialNumber.Add(infoCharacteristic[6]);
            serialNumber.Add(infoCharacteristic[5]);
            CachedTrip.Trip.SerialNumber = BitConverter.ToInt32(serialNumber.ToArray(), 0).ToString();

            BleCustomService = SelectedBlePeripheral.Services.FirstOrDefault(arg => arg.Id == "4aeab230-9aa6-4ca8-9329-1154c1d88d51");
            var bytes = await _bluetoothService.ConfigCharacteristics(BleCustomService);
            LoadConfiguration(bytes);

            // AddTripSettings looks up DeviceModelId, so it must come after the model choice
            // above; it also indexes the same bytes up to position 14.
            AddTripSettings(bytes);
        }

        /// <summary>
        /// Starts the trip transfer: it turns on notifications on the reading characteristic, waits
        /// one second, then writes the request message to the config characteristic.
        /// </summary>
        async Task ReadData()
        {
            // Each value is reduced to the low byte of its int, which on a little-endian platform
            // is the value itself, so the message is 128, 49, 10, 0xCC.
            byte configByte = BitConverter.GetBytes(128)[0];
            byte numPackets = BitConverter.GetBytes(49)[0];
            byte requestType = BitConverter.GetBytes(10)[0];
            byte delimiter = BitConverter.GetBytes(0xCC)[0];

            var message = new List<byte>();
            message.Add(configByte);
            message.Add(numPackets);
            message.Add(requestType);
            message.Add(delimiter);

            // The "TripData" and "BleService" names are the MessagingCenter keys subscribed to in
            // OnNavigatedTo.
            _bluetoothService.Notify(BleCustomService.Guid, ReadingCharacteristic.Id, "TripData", "BleService");
            await Task.Delay(1000);
            await _bluetoothService.WriteCharacteristics(BleCustomService.Guid, ConfigInfoCharacteristic.Id, message.ToArray());
        }

        /// <summary>
        /// Decodes the first configuration byte as bit flags and bytes 5 and 6 as the logging
        /// interval.
        /// </summary>
        void LoadConfiguration(byte[] bytes)
        {
            // Convert.ToString drops leading zeros, so padding to eight characters keeps index 0
            // as the most significant bit and index 7 as bit 0. Example: 0x0B gives "00001011";
            // the low two bits "11" become the start-mode string "11", and binary[3], bit 4, is
            // '0', so alarms are off.
            var binary = Convert.ToString(bytes[0], 2).PadLeft(8, '0');
            var output = Convert.ToInt32(binary.Substring(6, 2)).ToString();

            GetStartMode(output);
            GetMemoryMode(binary[5].ToString());
            GetUnitPreference(binary[4].ToString());

            var isAlarm = binary[3].ToString() == "1";
            if (CachedTrip.Trip != null)
                CachedTrip.Trip.IsAlarmEnabled = isAlarm;

            GetStopMode(binary[2].ToString());
            binary[1].ToString();
            binary[0].ToString();

            var delayDaysBytes = new List<byte>();
            try
            {
                delayDaysBytes.Add(bytes[2]);
                delayDaysBytes.Add(bytes[1]);

                var delayDays = BitConverter.ToInt16(delayDaysBytes.ToArray(), 0);
            }
            catch (Exception e) { }

            var delayHours = bytes[3];
            var delayMinutes = bytes[4];
            // Byte 5 holds hours and byte 6 minutes. Example: 1 and 30 give a LoggingInterval of
            // 90 minutes, which later spaces the timestamps of bulk data packets.
            var loggingMinutes = int.Parse(bytes[6].ToString());
            var loggingHours = int.Parse(bytes[5].ToString());

            if (CachedTrip.Trip != null)
                CachedTrip.Trip.LoggingInterval = loggingMinutes + (loggingHours * 60);
        }

        /// <summary>
        /// Replaces the trip's settings with a humidity setting and a temperature setting. Each
        /// limit is a big-endian signed 16-bit value in tenths.
        /// </summary>
        void AddTripSettings(byte[] bytes)
        {
            
            CachedTrip.Trip.Settings = new ObservableCollection<Common.Xamarin.Trip.Setting.TripSettingViewModel>();

            // Bytes 7 and 8 form the humidity minimum, high byte first. Example: 0x01, 0xF4 gives
            // 500, stored as 50.0.
            double hmin = BitConverter.ToInt16(new List<byte>() { bytes[8], bytes[7] }.ToArray(), 0) / 10d;
            var setting = new Common.Xamarin.Trip.Setting.TripSettingViewModel(_authenticationService.LoggedInUser.UserPreferences);
            setting.ChannelName = Helper.Sensors.Sensor1;
            setting.Min = (float)hmin;

            double hmax = BitConverter.ToInt16(new List<byte>() { bytes[10], bytes[9] }.ToArray(), 0) / 10d;
            setting.Max = (float)hmax;

            setting.DataType = StringResources.Humidity;

            // First throws if no model matches DeviceModelId. A model with two channel
            // specifications is treated as humidity plus temperature, and the humidity setting is
            // added only then.
            var deviceModel = _dataService.DeviceModels.First(arg => arg.Id == CachedTrip.Trip.DeviceModelId);
            if (deviceModel.ChannelSpecifications.Length == 2)
            {
                CachedTrip.Trip.Settings.Add(setting);
            }

            var tempsetting = new Common.Xamarin.Trip.Setting.TripSettingViewModel(_authenticationService.LoggedInUser.UserPreferences);

            // Bytes 11 and 12 are signed. Example: 0xFF, 0x38 gives -200, stored as -20.0.
            double tmin = BitConverter.ToInt16(new List<byte> { bytes[12], bytes[11] }.ToArray(), 0) / 10d;
            // With two channels temperature is the second sensor; on a single-channel model it is
            // the first.
            if (deviceModel.ChannelSpecifications.Length == 2)
                tempsetting.ChannelName = Helper.Sensors.Sensor2;
            else
                tempsetting.ChannelName = Helper.Sensors.Sensor1;
            tempsetting.DataType = StringResources.Temperature;
            tempsetting.Min = (float)tmin;

            double tmax = BitConverter.ToInt16(new List<byte>() { bytes[14], bytes[13] }.ToArray(), 0) / 10d;
            tempsetting.Max = tmax;

            if (CachedTrip.Trip != null)
                CachedTrip.Trip.Settings.Add(tempsetting);
        }

        /// <summary>
        /// Parses one notified packet. Byte 0 is the packet type, and values are big-endian: the
        /// higher-index byte goes first into the list because BitConverter reads it as the low byte
        /// on a little-endian platform.
        /// </summary>
        void UpdateTripDataAndEvents(byte[] bytes)
        {
            // Only types 0x00 to 0x04 are handled; any higher type is dropped without touching
            // count or the status text.
            if (bytes[0] >= 0x05)
                return;

            if (bytes[0] == 0x00) //Small Amount Of Data - 1 to 16
            {
                count++;
                // RunTimeAlarmTimePackets is read here, so the 0x03 summary packet must come
                // before any data packet. The cast makes this a float division. Example: 12 of 48
                // gives 25.
                UploadedDataProgress = (float)count / RunTimeAlarmTimePackets.DataPointsCount * 100;

                // Bytes 5 and 6 are the year, high byte first, followed by month, day, hour and
                // minute. This time becomes the running timestamp that bulk packets then step back
                // from.
                short year = BitConverter.ToInt16(new List<byte>() { bytes[6], bytes[5] }.ToArray(), 0);
                var month = bytes[7];
                var day = bytes[8];
                var hour = bytes[9];
                var minute = bytes[10];
                StartLoggingDateTime = new DateTime(year, month, day, hour, minute, 0);

                var deviceModel = _dataService.DeviceModels.FirstOrDefault(arg => arg.Id == CachedTrip.Trip.DeviceModelId);
                // Two-channel models carry channel 1 in bytes 1 and 2 and channel 2 in bytes 3 and
                // 4. Single-channel models use only bytes 3 and 4.
                if (deviceModel.ChannelSpecifications.Length == 2)
                {
                    var temps1 = new List<byte>();
                    // Example: bytes 1 and 2 = 0x00, 0xFA gives 250, a reading of 25.0.
                    temps1.Add(bytes[2]);
                    temps1.Add(bytes[1]);
                    var DeviceDataVmCh1 = new DeviceDataVm
                    {
                        Data = (float)(BitConverter.ToInt16(temps1.ToArray(), 0) / 10d),
                        SerialNumber = CachedTrip.Trip.SerialNumber,
                        AccountId = CachedTrip.Trip.AccountId,
                        Channel = Helper.Sensors.Sensor1,
                        Timestamp = StartLoggingDateTime,
                    };
                    DataPointsPackets.Add(DeviceDataVmCh1);

                    var temps2 = new List<byte>();
                    temps2.Add(bytes[4]);
                    temps2.Add(bytes[3]);
                    var DeviceDataVmCh2 = new DeviceDataVm
                    {
                        Data = (float)(BitConverter.ToInt16(temps2.ToArray(), 0) / 10d),
                        SerialNumber = CachedTrip.Trip.SerialNumber,
                        AccountId = CachedTrip.Trip.AccountId,
                        Channel = Helper.Sensors.Sensor2,
                        Timestamp = StartLoggingDateTime,
                    };
                    DataPointsPackets.Add(DeviceDataVmCh2);
                }
                else
                {
                    var temps = new List<byte>();
                    temps.Add(bytes[4]);
                    temps.Add(bytes[3]);
                    var DeviceDataVm = new DeviceDataVm
                    {
                        Data = (float)(BitConverter.ToInt16(temps.ToArray(), 0) / 10d),
                        SerialNumber = CachedTrip.Trip.SerialNumber,
                        AccountId = CachedTrip.Trip.AccountId,
                        Channel = Helper.Sensors.Sensor1,
                        Timestamp = StartLoggingDateTime,
                    };
                    DataPointsPackets.Add(DeviceDataVm);
                }
            }
            else if (bytes[0] == 0x01) //Big Amount Of Data
            {
                //We read all sets of temp/Humi and add then on the StartLoggingDateTime
                for (int i = 1; i <= 15; i += 4)
                {
                    // The loop runs for i = 1, 5, 9, 13, so each packet holds four sets covering
                    // bytes 1 to 16. Within each set, bytes i and i+1 are channel 1 and bytes i+2
                    // and i+3 are channel 2.
                    var temps = new List<byte>();
                    temps.Add(bytes[i + 1]);
                    temps.Add(bytes[i]);

                    // Every set is stamped one logging interval earlier than the one before, so
                    // the list runs newest to oldest. Example: start 12:00 with a 10-minute
                    // interval stamps the sets 11:50, 11:40, 11:30 and 11:20.
                    StartLoggingDateTime = StartLoggingDateTime.Subtract(TimeSpan.FromMinutes(CachedTrip.Trip.LoggingInterval));

                    var deviceModel = _dataService.DeviceModels.FirstOrDefault(arg => arg.Id == CachedTrip.Trip.DeviceModelId);
                    if (deviceModel.ChannelSpecifications.Length ==  2)
                    {
                        var DeviceDataVmCh1 = new DeviceDataVm
                           {
                            Data = (float)(BitConverter.ToInt16(temps.ToArray(), 0) / 10d),
                            SerialNumber = CachedTrip.Trip.SerialNumber,
                            AccountId = CachedTrip.Trip.AccountId,
                            Channel = Helper.Sensors.Sensor1,
                            Timestamp = StartLoggingDateTime,
                        };
                        DataPointsPackets.Add(DeviceDataVmCh1);

                        var temps2 = new List<byte>();
                        temps2.Add(bytes[i + 3]);
                        temps2.Add(bytes[i + 2]);
                        var DeviceDataVmCh2 = new DeviceDataVm
                        {
                            Data = (float)(BitConverter.ToInt16(temps2.ToArray(), 0) / 10d),
                            SerialNumber = CachedTrip.Trip.SerialNumber,
                            AccountId = CachedTrip.Trip.AccountId,
                            Channel = Helper.Sensors.Sensor2,
                            Timestamp = StartLoggingDateTime,
                        };
                        DataPointsPackets.Add(DeviceDataVmCh2);
                    }
                    else
                    {
                        // The single-channel reading sits in the second pair of each set, matching
                        // the bytes 3 and 4 used by the 0x00 packet.
                        var tempsSingle = new List<byte>();
                        tempsSingle.Add(bytes[i + 3]);
                        tempsSingle.Add(bytes[i + 2]);
                        var DeviceDataVmCh1 = new DeviceDataVm
                        {
                            Data = (float)(BitConverter.ToInt16(tempsSingle.ToArray(), 0) / 10d),
                            SerialNumber = CachedTrip.Trip.SerialNumber,
                            AccountId = CachedTrip.Trip.AccountId,
                            Channel = Helper.Sensors.Sensor1,
                            Timestamp = StartLoggingDateTime,
                        };
                        DataPointsPackets.Add(DeviceDataVmCh1);
                    }

                    // count rises once per set rather than once per record, so it stays comparable
                    // with DataPointsCount for both one- and two-channel models.
                    count++;
                    UploadedDataProgress = (float)count / RunTimeAlarmTimePackets.DataPointsCount * 100;
                }
            }
            else if (bytes[0] == 0x02) //Alarms 
            {
                var alarm = new Common.Xamarin.Device.Alarm.DeviceAlarmViewModel();
                // Byte 1 selects the channel: 0x00 is sensor 1 and any other value is sensor 2. A
                // DeviceModelId of 21 always maps to sensor 1.
                alarm.Channel = bytes[1] == 0x00 ? Helper.Sensors.Sensor1 : Helper.Sensors.Sensor2;
                if (CachedTrip.Trip.DeviceModelId == 21)
                    alarm.Channel = Helper.Sensors.Sensor1;
                
                // Codes not listed here leave AlarmState at its default value.
                switch (bytes[2])
                {
                    case 0x02:
                        alarm.AlarmState = AlarmState.TemperatureHckWasBelowMinForSpecifiedDelay;
                        break;
                    case 0x06:
                        alarm.AlarmState = AlarmState.HumidityLckWasBelowMinForSpecifiedDelay;
                        break;
                    case 0x07:
                        alarm.AlarmState = AlarmState.HumidityLckWasAboveMinForSpecifiedDelay;
                        break;
                    case 0x08:
                        alarm.AlarmState = AlarmState.TemperatureHckWasAboveMaxForSpecifiedDelay;
                        break;
                    case 0x09:
                        alarm.AlarmState = AlarmState.HumidityLckWasAboveMaxForSpecifiedDelay;
                        break;
                }

                // The alarm value and timestamp use the same byte positions and scaling as the
                // 0x00 data packet.
                var temps = new List<byte>();
                temps.Add(bytes[4]);
                temps.Add(bytes[3]);
                alarm.AlarmData = (BitConverter.ToInt16(temps.ToArray(), 0) / 10d).ToString();
                alarm.AccountId = CachedTrip.Trip.AccountId;

                short year = BitConverter.ToInt16(new List<byte>() { bytes[6], bytes[5] }.ToArray(), 0);
                var month = bytes[7];
                var day = bytes[8];
                var hour = bytes[9];
                var minute = bytes[10];
                alarm.Timestamp = new DateTime(year, month, day, hour, minute, 0);

                AlarmPackets.Add(alarm);
            }
            else if (bytes[0] == 0x03) //Run Time
            {
                // The summary packet needs at least 19 bytes. Run time uses bytes 1 to 4 and the
                // two channel alarm times use bytes 5 to 8 and 9 to 12, each laid out as days
                // (high byte first), hours and minutes.
                RunTimeAlarmTimePackets = new RunTimeAlarmTimePacket();

                RunTimeAlarmTimePackets.RunTime = new TimeFormat();
                var temps = new List<byte>();
                temps.Add(bytes[2]);
                temps.Add(bytes[1]);
                RunTimeAlarmTimePackets.RunTime.Days = BitConverter.ToInt16(temps.ToArray(), 0);
                RunTimeAlarmTimePackets.RunTime.Hours = bytes[3];
                RunTimeAlarmTimePackets.RunTime.Minutes = bytes[4];

                RunTimeAlarmTimePackets.CH1AlarmTime = new TimeFormat();
                RunTimeAlarmTimePackets.CH1AlarmTime.Days = BitConverter.ToInt16(new[] { bytes[6], bytes[5] }, 0);
                RunTimeAlarmTimePackets.CH1AlarmTime.Hours = bytes[7];
                RunTimeAlarmTimePackets.CH1AlarmTime.Minutes = bytes[8];

                RunTimeAlarmTimePackets.CH2AlarmTime = new TimeFormat();
                RunTimeAlarmTimePackets.CH2AlarmTime.Days = BitConverter.ToInt16(new[] { bytes[10], bytes[9] }, 0);
                RunTimeAlarmTimePackets.CH2AlarmTime.Hours = bytes[11];
                RunTimeAlarmTimePackets.CH2AlarmTime.Minutes = bytes[12];

                // Bytes 13 to 16 form the 32-bit total of sample sets, most significant first;
                // progress and the final Done/Canceled check divide by or compare against it.
                var counttemps = new List<byte>();
                counttemps.Add(bytes[16]);
                counttemps.Add(bytes[15]);
                counttemps.Add(bytes[14]);
                counttemps.Add(bytes[13]);
                RunTimeAlarmTimePackets.DataPointsCount = BitConverter.ToInt32(counttemps.ToArray(), 0);
                RunTimeAlarmTimePackets.IsAlarmWrapped = bytes[17] == 0x01 ? true : false;
                RunTimeAlarmTimePackets.AlarmEventsCount = bytes[18];
            }
            else if (bytes[0] == 0x04) //End Trip
            {
                // Reaching the announced total reads as "Done."; any shortfall reads as
                // "Canceled.".
                UploadedDataCount = count == RunTimeAlarmTimePackets.DataPointsCount ? "Done." : "Canceled.";
                // StopUploading sets this flag before sending its request, so an end packet after
                // a stop leaves the page instead of keeping the data, and the flag is cleared for
                // the next transfer.
                if (CachedTrip.CancelUploading)
                {
                    Device.BeginInvokeOnMainThread(async () => {
                        await _navigationService.PopAsync();
                    });
                    CachedTrip.CancelUploading = false;
                }
                else
                {
                    if (DataPointsPackets.Any())
                    {
                        // Because timestamps step backward, the first record is the newest and
                        // becomes EndDate, and the last record is the oldest and becomes
                        // StartDate.
                        CachedTrip.Trip.EndDate = DataPointsPackets[0].Timestamp;
                        CachedTrip.Trip.StartDate = DataPointsPackets[DataPointsPackets.Count - 1].Timestamp;
                    }
                    // Both lists are copied into new collections on the trip, so later changes to
                    // these lists do not reach it.
                    CachedTrip.Trip.TripUploadData = new ObservableCollection<DeviceDataVm>(DataPointsPackets);
                    CachedTrip.Trip.TripUploadEvents = new ObservableCollection<Common.Xamarin.Device.Alarm.DeviceAlarmViewModel>(AlarmPackets);
                    Task.Run(async () => await _bluetoothService.CloseConnection());

                    StartUploading = false;
                    // Next is enabled only here and after a failed save, so the trip can be saved
                    // only once the transfer is complete.
                    NextButtonEnabled = true;
                    StatusText = "Ready to Save Trip";
                }
                // The done or canceled status stays; no progress line follows the end packet.
                return;
            }

            // Example: count 12 of 48 gives " 12 of 48 uploaded", with the leading space included.
            UploadedDataCount = $" {count} of {RunTimeAlarmTimePackets.DataPointsCount} uploaded";
        }

        /// <summary>
        /// Maps the two start-mode bits, given as text by LoadConfiguration, where "00" has become
        /// "0" and "01" has become "1". Any unlisted text falls back to immediate start.
        /// </summary>
        StartMode GetStartMode(string v)
        {
            if (v == "0")
                return StartMode.ImmediateStart;
            else if (v == "1")
                return StartMode.PushButtonStart;
            else if (v == "10")
                return StartMode.DelayedTimeStart;
            else if (v == "11")
                return StartMode.Undefined;
            return StartMode.ImmediateStart;
        }

        /// <summary>
        /// Any value other than "0" counts as push-button stop.
        /// </summary>
        StopMode GetStopMode(string v)
        {
            if (v == "0")
                return StopMode.NeverStop;
            else
                return StopMode.PushButtonStop;
        }

        /// <summary>
        /// Any value other than "0" counts as stop when memory is full.
        /// </summary>
        MemoryMode GetMemoryMode(string v)
        {
            if (v == "0")
                return MemoryMode.WrapWhenMemoryFull;
            else
                return MemoryMode.StopWhenMemoryFull;
        }

        /// <summary>
        /// Any value other than "0" counts as imperial units.
        /// </summary>
        Common.Xamarin.User.Preferences.UnitOfMeasure GetUnitPreference(string v)
        {
            if (v == "0")
                return Common.Xamarin.User.Preferences.UnitOfMeasure.Metric;
            else
                return Common.Xamarin.User.Preferences.UnitOfMeasure.Imperial;
        }

        /// <summary>
        /// The constructor calls this without awaiting it, so Locations stays null until the data
        /// service returns.
        /// </summary>
        async void GrabLocations() {
            Locations = await _dataService.GetCurrentUserLocationsWithTransport();
        }

        public Command StartUploadingDataCommand { get; }

        /// <summary>
        /// Bound to StartUploadingDataCommand. It names the trip from TripName and sends it to the
        /// data service, disabling Next while the call runs.
        /// </summary>
        async void UploadData()
        {
            CachedTrip.Trip.Name = TripName;
            
            StatusText = "Uploading Trip...";
            NextButtonEnabled = false;

            try
            {
                // On any exception Next is re-enabled and the success text is skipped, so the user
                // can try again with the same trip.
                await _dataService.AddNewTrip(CachedTrip.Trip);
            }
            catch (Exception)
            {
                // Not saved: the trip stays ready for another try.
                StatusText = StringResources.ApiErrorMessage;
                NextButtonEnabled = true;
                return;
            }
            StatusText = "Trip Saved Successfully!";
        }

        /// <summary>
        /// Asks the device to end the transfer with the same four-byte layout as ReadData but
        /// request byte 12. The device's reply then arrives as an end packet.
        /// </summary>
        public async void StopUploading()
        {
            byte configByte = BitConverter.GetBytes(128)[0];
            byte numPackets = BitConverter.GetBytes(49)[0];
            byte requestType = BitConverter.GetBytes(12)[0];
            byte delimiter = BitConverter.GetBytes(0xCC)[0];
            var message = new List<byte> { configByte, numPackets, requestType, delimiter };
            
            // The flag is set before the write so the end packet that answers it already sees the
            // cancel.
            CachedTrip.CancelUploading = true;
            await _bluetoothService.WriteCharacteristics(BleCustomService.Guid, ConfigInfoCharacteristic.Id, message.ToArray());
        }

        #region Get/Set

        private bool _StartUploading;
        public bool StartUploading
        {
            get => _StartUploading;
            set => SetProperty(ref _StartUploading, value);
        }

        private string _UploadedDataCount;
        public string UploadedDataCount
        {
            get => _UploadedDataCount;
            set => SetProperty(ref _UploadedDataCount, value);
        }

        /// <summary>
        /// Records are added newest first; the end packet reads the first and last entries for the
        /// trip's dates.
        /// </summary>
        private List<DeviceDataVm> _dataPointsPackets;
        public List<DeviceDataVm> DataPointsPackets
        {
            get => _dataPointsPackets;
            set => SetProperty(ref _dataPointsPackets, value);
        }

        private List<Common.Xamarin.Device.Alarm.DeviceAlarmViewModel> _alarmPackets;
        public List<Common.Xamarin.Device.Alarm.DeviceAlarmViewModel> AlarmPackets
        {
            get => _alarmPackets;
            set => SetProperty(ref _alarmPackets, value);
        }

        /// <summary>
        /// Holds the running timestamp: a 0x00 packet sets it and each bulk set steps it back by
        /// the logging interval.
        /// </summary>
        private DateTime _startLoggingDateTime;
        public DateTime StartLoggingDateTime
        {
            get => _startLoggingDateTime;
            set => SetProperty(ref _startLoggingDateTime, value);
        }

        /// <summary>
        /// Holds a percentage, from 0 to 100 when count does not pass the announced total.
        /// </summary>
        private float _UploadedDataProgress;
        public float UploadedDataProgress
        {
            get => _UploadedDataProgress;
            set => SetProperty(ref _UploadedDataProgress, value);
        }

        /// <summary>
        /// Holds the latest 0x03 summary. It stays null until that packet arrives, and the data and
        /// end handlers read it.
        /// </summary>
        private RunTimeAlarmTimePacket _runTimeAlarmTimePackets;
        public RunTimeAlarmTimePacket RunTimeAlarmTimePackets
        {
            get => _runTimeAlarmTimePackets;
            set => SetProperty(ref _runTimeAlarmTimePackets, value);
        }

        /// <summary>
        /// Is written to for the trip request and the stop request; it is set in OnNavigatedTo.
        /// </summary>
        private BleGattCharacteristicViewModel _configInfoCharacteristic;
        public BleGattCharacteristicViewModel ConfigInfoCharacteristic
        {
            get => _configInfoCharacteristic;
            set => SetProperty(ref _configInfoCharacteristic, value);
        }

        /// <summary>
        /// Is the characteristic whose notifications carry the trip packets.
        /// </summary>
        private BleGattCharacteristicViewModel _readingCharacteristic;
        public BleGattCharacteristicViewModel ReadingCharacteristic
        {
            get => _readingCharacteristic;
            set => SetProperty(ref _readingCharacteristic, value);
        }

        private BleGattServiceViewModel _bleCustomService;
        public BleGattServiceViewModel BleCustomService
        {
            get => _bleCustomService;
            set => SetProperty(ref _bleCustomService, value);
        }

        private BlePeripheralViewModel _connectedBlePeripheral;
        public BlePeripheralViewModel SelectedBlePeripheral
        {
            get => _connectedBlePeripheral;
            set => SetProperty(ref _connectedBlePeripheral, value);
        }

        private string _headerTitle;
        public string HeaderTitle
        {
            get => _headerTitle;
            set => SetProperty(ref _headerTitle, value);
        }

        /// <summary>
        /// Is off while the transfer and the save run; turned on at the end of a kept transfer or
        /// after a failed save.
        /// </summary>
        private bool _nextButtonState;
        public bool NextButtonEnabled
        {
            get => _nextButtonState;
            set => SetProperty(ref _nextButtonState, value);
        }

        /// <summary>
        /// Is copied into the trip name when UploadData runs.
        /// </summary>
        private string _tripName;
        public string TripName
        {
            get => _tripName;
            set => SetProperty(ref _tripName, value);
        }

        private string _selectedBTLogger;
        public string SelectedBTLogger
        {
            get => _selectedBTLogger;
            set => SetProperty(ref _selectedBTLogger, value);
        }

        private string _statusText;
        public string StatusText
        {
            get => _statusText;
            set => SetProperty(ref _statusText, value);
        }

        private List<Common.Xamarin.User.Location.LocationViewModel> _locations;
        public List<Common.Xamarin.User.Location.LocationViewModel> Locations
        {
            get => _locations;
            set => SetProperty(ref _locations, value);
        }

        private ObservableCollection<BlePeripheralViewModel> _foundDevices;
        public ObservableCollection<BlePeripheralViewModel> FoundDevices
        {
            get => _foundDevices;
            set => SetProperty(ref _foundDevices, value);
        }

        #endregion

		public Command<BlePeripheralViewModel> ConnectToDeviceCommand { get; }
        public ICommand ScanForDevicesCommand { get; }
		public ICommand DisconnectCommand { get; }
	}
}
