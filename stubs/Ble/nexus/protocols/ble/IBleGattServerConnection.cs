// Stand-in for ble.net (nexus.protocols.ble): an open GATT connection to a peripheral.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace nexus.protocols.ble
{
    public interface IBleGattServerConnection
    {
        ConnectionState State { get; }

        Task<IEnumerable<Guid>> ListAllServices();

        Task<IEnumerable<Guid>> ListServiceCharacteristics(Guid service);

        Task<byte[]> ReadCharacteristicValue(Guid service, Guid characteristic);

        /// <summary>Writes the value and returns what was written.</summary>
        Task<byte[]> WriteCharacteristicValue(Guid service, Guid characteristic, byte[] data);

        /// <summary>Calls <paramref name="onNotify"/> for each notification until the result is disposed.</summary>
        IDisposable NotifyCharacteristicValue(Guid service, Guid characteristic, Action<byte[]> onNotify,
            Action<Exception> onError = null);

        Task Disconnect();
    }

    public enum ConnectionState
    {
        Disconnected,
        Connected
    }
}
