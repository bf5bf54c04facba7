// Stand-in for the phone's Bluetooth LE adapter (ble.net's platform BluetoothLowEnergyAdapter): one radio
// that hears one simulated data logger, switches on and off, scans and connects.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using nexus.protocols.ble;

namespace Ble
{
    public class SimulatedBluetoothLowEnergyAdapter : IBluetoothLowEnergyAdapter, IAdapterState
    {
        /// <summary>How long a scan listens after the logger is heard, unless it is cancelled first.</summary>
        private static readonly TimeSpan ScanDuration = TimeSpan.FromSeconds(1);

        /// <summary>The adapter starts switched off, as a phone with Bluetooth off; the app switches it on.</summary>
        private EnabledDisabledState _state = EnabledDisabledState.Disabled;

        /// <summary>The logger in range.</summary>
        public SimulatedDataLogger Logger { get; } = new SimulatedDataLogger();

        public bool AdapterCanBeEnabled => true;

        public IAdapterState CurrentState => this;

        EnabledDisabledState IAdapterState.Value => _state;

        public Task<bool> EnableAdapter()
        {
            _state = EnabledDisabledState.Enabled;
            return Task.FromResult(true);
        }

        public async Task ScanForBroadcasts(Action<IBlePeripheral> advertisementDiscovered, CancellationToken ct)
        {
            if (_state != EnabledDisabledState.Enabled)
            {
                return;
            }
            advertisementDiscovered(new SimulatedPeripheral(Logger));
            try
            {
                await Task.Delay(ScanDuration, ct);
            }
            catch (TaskCanceledException)
            {
            }
        }

        public Task<BleDeviceConnection> ConnectToDevice(IBlePeripheral device, TimeSpan timeout)
        {
            if (_state != EnabledDisabledState.Enabled || device == null || device.DeviceId != Logger.DeviceId)
            {
                return Task.FromResult(new BleDeviceConnection(ConnectionResult.DeviceNotFound, null));
            }
            return Task.FromResult(new BleDeviceConnection(ConnectionResult.Success,
                new SimulatedGattServerConnection(Logger)));
        }
    }

    internal class SimulatedPeripheral : IBlePeripheral, IBleAdvertisement
    {
        private readonly SimulatedDataLogger _logger;

        public SimulatedPeripheral(SimulatedDataLogger logger)
        {
            _logger = logger;
        }

        public byte[] Address => _logger.Address;

        public Guid DeviceId => _logger.DeviceId;

        public IBleAdvertisement Advertisement => this;

        public string DeviceName => _logger.Name;

        public IEnumerable<Guid> Services => new[] { SimulatedDataLogger.DataServiceId };
    }
}
