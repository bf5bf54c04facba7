// Stand-in for ble.net (nexus.protocols.ble): the adapter interface BridaRa's BluetoothService calls.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace nexus.protocols.ble
{
    /// <summary>The platform's Bluetooth LE adapter: its state, scanning and connecting.</summary>
    public interface IBluetoothLowEnergyAdapter
    {
        bool AdapterCanBeEnabled { get; }

        IAdapterState CurrentState { get; }

        Task<bool> EnableAdapter();

        /// <summary>Reports each advertisement heard until <paramref name="ct"/> is cancelled.</summary>
        Task ScanForBroadcasts(Action<IBlePeripheral> advertisementDiscovered, CancellationToken ct);

        Task<BleDeviceConnection> ConnectToDevice(IBlePeripheral device, TimeSpan timeout);
    }

    public interface IAdapterState
    {
        EnabledDisabledState Value { get; }
    }

    public enum EnabledDisabledState
    {
        Disabled,
        Enabled
    }
}
