using System.Linq;
using BridaRa.ViewModels;
using nexus.protocols.ble;
using Xunit;

namespace BridaRa.Tests
{
    /// <summary>
    /// One test a job of the app with the phone's simulated logger in range: Bluetooth scan, logger
    /// configuration, trip upload. The logger is shared by the run, so each test reads what it holds first.
    /// </summary>
    [Collection("Phone")]
    public class BluetoothTests
    {
        private readonly AppFixture _f;

        public BluetoothTests(AppFixture f)
        {
            _f = f;
        }

        /// <summary>The Bluetooth tab; the first scan asks for location, which is allowed.</summary>
        private void OpenBluetooth()
        {
            _f.SignIn();
            _f.Do("tap ConfigBluetooth", "1");
        }

        /// <summary>The Bluetooth tab, then the logger's row and an action-sheet choice.</summary>
        private void Connect(string choice)
        {
            OpenBluetooth();
            _f.Do("tap " + _f.ViewModel<BluetoothDeviceScanningPageViewModel>().FoundDevices.Single().AddressAndName, choice);
        }

        [Fact]
        public void BluetoothScan_SwitchesTheAdapterOnAndListsTheLogger()
        {
            OpenBluetooth();

            Assert.Equal(EnabledDisabledState.Enabled, _f.Phone.Adapter.CurrentState.Value);
            var found = _f.ViewModel<BluetoothDeviceScanningPageViewModel>().FoundDevices.Single();
            Assert.Equal("C0:65:00:63:BF:29 Logger 6537001", found.AddressAndName);
        }

        [Fact]
        public void LoggerConfiguration_WritesTheConfigThatTheLoggerReportsBack()
        {
            Connect("Configure Device");
            var before = _f.ViewModel<BleDeviceDetailPageViewModel>();
            Assert.Equal("6537001", before.SerialNum);

            _f.Do("tap switchButton");
            _f.Do("tap CH1LowLabel", "35");
            _f.Do("tap PushButtonStopSelected");
            _f.Do("tap DelayedSelected");
            _f.Do("type DelayedDaysEntry 3");
            _f.Do("tap switchButton", "OK");

            Assert.Equal(new byte[] { 0x01, 0x5E }, _f.Phone.Adapter.Logger.Configuration.Skip(7).Take(2));
            Connect("Configure Device");
            var after = _f.ViewModel<BleDeviceDetailPageViewModel>().ConfigInfoCharacteristic;
            Assert.NotSame(before.ConfigInfoCharacteristic, after);
            Assert.Equal(("35%", StopMode.PushButtonStop), (after.CH1Low.Value, after.StopModeValue));
            Assert.Equal(new[] { "Wrap when memory full" }, _f.Phone.Capture().Items.Where(i => i.Text.EndsWith("memory full")).Select(i => i.Text));
            var delayedDays = after.DelayedDays;

            // Back to an immediate start, so the logger goes on logging for the other tests.
            _f.Do("tap switchButton");
            _f.Do("tap ImmediateSelected");
            _f.Do("tap switchButton", "OK");
            Assert.Equal(3, delayedDays);
        }

        [Fact]
        public void LoggerConfiguration_LimitChecksRefuseABadValue()
        {
            Connect("Configure Device");
            var config = _f.Phone.Adapter.Logger.Configuration;
            _f.Do("tap switchButton");
            _f.Do("tap CelsiusSelected");

            _f.Do("tap CH2HighLabel", "80");
            Assert.Contains("Ch2 High value not valid", _f.Do("tap switchButton", "OK"));
            _f.Do("tap CH2HighLabel", "25");
            _f.Do("tap CH1HighLabel", "101");
            Assert.Contains("Ch1 High value not valid", _f.Do("tap switchButton", "OK"));

            Assert.Equal(config, _f.Phone.Adapter.Logger.Configuration);
        }

        [Fact]
        public void TripUpload_PostsTheLoggersTripWhichTheTripsListThenShows()
        {
            var logged = _f.Phone.Adapter.Logger.Readings.Count;
            Connect("Upload Device Data");
            var upload = _f.ViewModel<BluetoothTripUploadPageViewModel>();
            // Two channels a reading; the dump holds the newest 1 + 4k readings.
            Assert.Equal(("Ready to Save Trip", 2 * (1 + (logged - 1) / 4 * 4)), (upload.StatusText, upload.DataPointsPackets.Count));
            Assert.Equal(_f.Phone.Adapter.Logger.Alarms.Count, upload.AlarmPackets.Count);

            _f.Do("type tripNameEntry Truck run 6537001");
            _f.Do("tap Truck HH-BR 17");
            // The location was deleted elsewhere meanwhile: the server refuses the trip, and the page says so.
            var truck = _f.Cloud.Locations.Single(l => l.Name == "Truck HH-BR 17");
            var trips = _f.Cloud.Trips.Count;
            using (_f.Keep(truck, (location, copy) => location.IsActive = copy.IsActive))
            {
                truck.IsActive = false;
                _f.Do("tap NextButton");
            }
            Assert.Equal((StringResources.ApiErrorMessage, trips), (upload.StatusText, _f.Cloud.Trips.Count));
            _f.Do("tap NextButton");
            Assert.Equal("Trip Saved Successfully!", upload.StatusText);
            var posted = _f.Cloud.Trips.Last();
            Assert.Equal(("Truck run 6537001", "6537001", upload.DataPointsPackets.Count, upload.AlarmPackets.Count),
                (posted.Trip.Name, posted.Trip.SerialNumber, posted.Data.Count, posted.Events.Count));

            _f.Do("tap TripsGo");
            Assert.Contains("Truck run 6537001", _f.Screen);
        }
    }
}
