using System.Collections.Generic;
using System.Linq;
using nexus.protocols.ble;

namespace BridaRa.ViewModels
{
    /// <summary>
    /// A logger found by a scan; after BluetoothService.OpenConnection it also holds its services.
    /// </summary>
    public class BlePeripheralViewModel
    {
        public BlePeripheralViewModel(IBlePeripheral peripheral)
        {
            Peripheral = peripheral;
        }

        public IBlePeripheral Peripheral { get; }

        /// <summary>The MAC address as colon-separated hex and the advertised name, for example "C0:65:00:63:BF:29 Logger 6537001".</summary>
        public string AddressAndName => string.Join(":", Peripheral.Address.Select(arg => arg.ToString("X2"))) + " " + Peripheral.Advertisement?.DeviceName;

        public IEnumerable<BleGattServiceViewModel> Services { get; set; }
    }
}
