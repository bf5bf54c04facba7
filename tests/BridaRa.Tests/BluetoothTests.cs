using System;
using System.IO;
using System.Linq;
using BridaRa.ViewModels;
using PhoneHost;
using Xunit;

namespace BridaRa.Tests
{
    /// <summary>
    /// Jobs 18-20 on the phone stand-in against the server stand-in, with the simulated logger in range:
    /// Bluetooth scan, logger configuration, trip upload.
    /// </summary>
    [Collection("Phone")]
    public class BluetoothTests : IDisposable
    {
        private readonly Microsoft.AspNetCore.Builder.WebApplication _server;
        private readonly Phone _phone;

        public BluetoothTests()
        {
            var home = Path.Combine(Path.GetTempPath(), "bridara-ble-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            _server = DeviceCloudServer.ServerHost.Start();
            _phone = Phone.Start(TextWriter.Null);
            Do("type EmailEntry user");
            Do("type PasswordEntry User123!");
            Do("tap SignInButton");
        }

        public void Dispose()
        {
            _server.StopAsync().GetAwaiter().GetResult();
        }

        /// <summary>Runs one command with the lines its dialogs read; returns the result and what the dialogs printed.</summary>
        private string Do(string command, params string[] answers)
        {
            var output = Console.Out;
            var dialogs = new StringWriter();
            Console.SetIn(new StringReader(string.Join("\n", answers) + "\n"));
            Console.SetOut(dialogs);
            try
            {
                var result = _phone.Execute(command);
                Assert.DoesNotContain("error:", result);
                return result + Environment.NewLine + dialogs;
            }
            finally
            {
                Console.SetOut(output);
            }
        }

        private T ViewModel<T>() where T : class => _phone.Invoke(() => _phone.Capture().Page.BindingContext as T);

        /// <summary>Bluetooth tab (allowing location), then the logger's row and one action-sheet choice.</summary>
        private void Connect(string choice)
        {
            Do("tap ConfigBluetooth", "1");
            Do("tap " + _phone.Adapter.Logger.Name, choice);
        }

        [Fact]
        public void BluetoothScan_SwitchesTheAdapterOnAndListsTheLogger()
        {
            Assert.Equal(nexus.protocols.ble.EnabledDisabledState.Disabled, _phone.Adapter.CurrentState.Value);

            Do("tap ConfigBluetooth", "1");

            Assert.Equal(nexus.protocols.ble.EnabledDisabledState.Enabled, _phone.Adapter.CurrentState.Value);
            var found = ViewModel<BluetoothDeviceScanningPageViewModel>().FoundDevices.Single();
            Assert.Equal("C0:65:00:63:BF:29 Logger 6537001", found.AddressAndName);
        }

        [Fact]
        public void LoggerConfiguration_WritesTheConfigThatTheLoggerReportsBack()
        {
            Connect("Configure Device");
            var before = ViewModel<BleDeviceDetailPageViewModel>();
            Assert.Equal(("6537001", "30%", StopMode.NeverStop), (before.SerialNum, before.ConfigInfoCharacteristic.CH1Low.Value, before.ConfigInfoCharacteristic.StopModeValue));

            Do("tap switchButton");
            Do("tap CH1LowLabel", "35");
            Do("tap PushButtonStopSelected");
            Do("tap switchButton", "OK");

            Assert.Equal(new byte[] { 0x01, 0x5E }, _phone.Adapter.Logger.Configuration.Skip(7).Take(2));
            Connect("Configure Device");
            var after = ViewModel<BleDeviceDetailPageViewModel>();
            Assert.NotSame(before, after);
            Assert.Equal(("35%", StopMode.PushButtonStop, "25°C"), (after.ConfigInfoCharacteristic.CH1Low.Value, after.ConfigInfoCharacteristic.StopModeValue, after.ConfigInfoCharacteristic.CH2High.Value));
        }

        [Fact]
        public void LoggerConfiguration_LimitChecksRefuseABadValue()
        {
            Connect("Configure Device");
            var config = _phone.Adapter.Logger.Configuration;
            Do("tap switchButton");

            Do("tap CH2HighLabel", "80");
            Assert.Contains("Ch2 High value not valid", Do("tap switchButton", "OK"));
            Do("tap CH2HighLabel", "25");
            Do("tap CH1HighLabel", "101");
            Assert.Contains("Ch1 High value not valid", Do("tap switchButton", "OK"));

            Assert.Equal(config, _phone.Adapter.Logger.Configuration);
        }

        [Fact]
        public void TripUpload_PostsTheLoggersTripWhichTheTripsListThenShows()
        {
            var logged = _phone.Adapter.Logger.Readings.Count;
            Connect("Upload Device Data");
            var upload = ViewModel<BluetoothTripUploadPageViewModel>();
            Assert.Equal(("Ready to Save Trip", 2 * logged), (upload.StatusText, upload.DataPointsPackets.Count));
            Assert.Equal(_phone.Adapter.Logger.Alarms.Count, upload.AlarmPackets.Count);

            Do("type tripNameEntry Truck run 6537001");
            Do("tap Truck HH-BR 17");
            Do("tap NextButton");
            Assert.Equal("Trip Saved Successfully!", upload.StatusText);

            Do("tap TripsGo");
            Assert.Contains("Truck run 6537001", _phone.Render());
        }
    }
}
