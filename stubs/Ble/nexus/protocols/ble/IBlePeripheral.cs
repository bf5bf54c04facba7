// Stand-in for ble.net (nexus.protocols.ble): a peripheral found while scanning and its advertisement.
using System;
using System.Collections.Generic;

namespace nexus.protocols.ble
{
    public interface IBlePeripheral
    {
        /// <summary>The 6-byte MAC address.</summary>
        byte[] Address { get; }

        Guid DeviceId { get; }

        IBleAdvertisement Advertisement { get; }
    }

    public interface IBleAdvertisement
    {
        string DeviceName { get; }

        IEnumerable<Guid> Services { get; }
    }
}
