using System.Collections.Generic;
using System.Linq;
using nexus.protocols.ble;
using BridaRa.Models;

namespace BridaRa.ViewModels
{
    /// <summary>
    /// A logger found by a scan; after BluetoothService.OpenConnection it also holds its services.
    /// </summary>
    public class BlePeripheralViewModel : BindableModel
    {
        private IEnumerable<BleGattServiceViewModel> _services;

        public BlePeripheralViewModel(IBlePeripheral peripheral)
        {
            Peripheral = peripheral;
            _services = new List<BleGattServiceViewModel>();
        }

        public IBlePeripheral Peripheral { get; }

        public string Name => Peripheral.Advertisement?.DeviceName;

        /// <summary>The MAC address as colon-separated hex, for example "C0:65:00:63:BF:29".</summary>
        public string Address => string.Join(":", (Peripheral.Address ?? new byte[0]).Select(arg => arg.ToString("X2")));

        public string AddressAndName => Address + " " + Name;

        public IEnumerable<BleGattServiceViewModel> Services
        {
            get { return _services; }
            set
            {
                _services = value;
                RaisePropertyChanged(() => Services);
            }
        }
    }
}
