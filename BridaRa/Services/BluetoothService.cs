using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using nexus.protocols.ble;
using nexus.protocols.ble.gatt;
using BridaRa.ViewModels;
using Xamarin.Forms;

namespace BridaRa.Services
{
    /// <summary>
    /// The app's Bluetooth layer over ble.net: adapter state, scanning, one open connection to a logger,
    /// reads, writes and notifications. Notifications and errors go out through MessagingCenter.
    /// </summary>
    public class BluetoothService
    {
        private const int CONNECTION_TIMEOUT_SECONDS = 15;

        private readonly IBluetoothLowEnergyAdapter _adapter;
        private IDisposable _notification;

        /// <summary>
        /// The open connection; after CloseConnection it stays set with its State Disconnected.
        /// </summary>
        public IBleGattServerConnection m_gattServer;

        public BluetoothService(IBluetoothLowEnergyAdapter adapter)
        {
            _adapter = adapter;
        }

        public bool IsBluetoothAdapterEnabled()
        {
            return _adapter.CurrentState.Value == EnabledDisabledState.Enabled;
        }

        /// <summary>Switches the adapter on; the app never switches it off.</summary>
        public async Task ToggleBluetoothAdapter(bool enable)
        {
            if (enable && _adapter.AdapterCanBeEnabled)
            {
                await _adapter.EnableAdapter();
            }
        }

        /// <summary>
        /// Scans for the given time and returns each logger heard once (loggers advertise the data
        /// service); each new one is also sent as "DeviceFound".
        /// </summary>
        public async Task<ObservableCollection<BlePeripheralViewModel>> StartScan(int seconds)
        {
            var found = new ObservableCollection<BlePeripheralViewModel>();
            try
            {
                await _adapter.ScanForBroadcasts(peripheral =>
                {
                    if (found.Any(arg => arg.Peripheral.DeviceId == peripheral.DeviceId)
                        || peripheral.Advertisement?.Services?.Contains(BleGattServiceViewModel.DataServiceGuid) != true)
                    {
                        return;
                    }
                    var device = new BlePeripheralViewModel(peripheral);
                    found.Add(device);
                    MessagingCenter.Send<string, BlePeripheralViewModel>("BleService", "DeviceFound", device);
                }, new CancellationTokenSource(TimeSpan.FromSeconds(seconds)).Token);
            }
            catch (Exception e)
            {
                MessagingCenter.Send<string, string>("Bluetooth Error", "BleError", e.Message);
            }
            return found;
        }

        /// <summary>
        /// Connects and lists the peripheral's services with their characteristics, in the order the
        /// device reports them. Throws a GattException if the device cannot be reached.
        /// </summary>
        public async Task<BlePeripheralViewModel> OpenConnection(BlePeripheralViewModel peripheral)
        {
            var connection = await _adapter.ConnectToDevice(peripheral.Peripheral, TimeSpan.FromSeconds(CONNECTION_TIMEOUT_SECONDS));
            if (!connection.IsSuccessful())
            {
                throw new GattException("Could not connect to " + peripheral.AddressAndName + ": " + connection.ConnectionResult);
            }
            m_gattServer = connection.GattServer;

            var services = new List<BleGattServiceViewModel>();
            foreach (var serviceGuid in await m_gattServer.ListAllServices())
            {
                var service = new BleGattServiceViewModel(serviceGuid);
                foreach (var characteristicGuid in await m_gattServer.ListServiceCharacteristics(serviceGuid))
                {
                    service.Characteristic.Add(new BleGattCharacteristicViewModel(characteristicGuid));
                }
                services.Add(service);
            }
            peripheral.Services = services;
            return peripheral;
        }

        public async Task CloseConnection()
        {
            _notification?.Dispose();
            _notification = null;
            if (m_gattServer != null && m_gattServer.State != ConnectionState.Disconnected)
            {
                await m_gattServer.Disconnect();
            }
        }

        public async Task WriteCharacteristics(Guid service, Guid characteristic, byte[] bytes)
        {
            await m_gattServer.WriteCharacteristicValue(service, characteristic, bytes);
        }

        /// <summary>Reads the service's first characteristic (the device info on the info service).</summary>
        public Task<byte[]> ReadCharacteristics(BleGattServiceViewModel service)
        {
            return m_gattServer.ReadCharacteristicValue(service.Guid, service.Characteristic[0].Id);
        }

        /// <summary>Reads the service's second characteristic (the configuration block on the data service).</summary>
        public Task<byte[]> ConfigCharacteristics(BleGattServiceViewModel service)
        {
            return m_gattServer.ReadCharacteristicValue(service.Guid, service.Characteristic[1].Id);
        }

        /// <summary>
        /// Forwards every notification of the characteristic as MessagingCenter message
        /// <paramref name="message"/> from <paramref name="sender"/>; a later call replaces the
        /// earlier one. Failures are sent as "Error".
        /// </summary>
        public void Notify(Guid service, Guid characteristic, string message, string sender)
        {
            try
            {
                _notification?.Dispose();
                _notification = m_gattServer.NotifyCharacteristicValue(service, characteristic,
                    bytes => MessagingCenter.Send<string, byte[]>(sender, message, bytes),
                    e => MessagingCenter.Send<string, string>("Bluetooth Error", "Error", e.Message));
            }
            catch (GattException e)
            {
                MessagingCenter.Send<string, string>("Bluetooth Error", "Error", e.Message);
            }
        }
    }
}
