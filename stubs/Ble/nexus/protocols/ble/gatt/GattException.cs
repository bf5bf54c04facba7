// Stand-in for ble.net (nexus.protocols.ble.gatt): an error at the GATT layer, disconnection included.
using System;

namespace nexus.protocols.ble.gatt
{
    public sealed class GattException : Exception
    {
        public GattException(string message)
            : base(message)
        {
        }
    }
}
