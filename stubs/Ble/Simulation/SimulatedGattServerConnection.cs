// Stand-in for ble.net's GATT server connection: an open link to the simulated data logger.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using nexus.protocols.ble;
using nexus.protocols.ble.gatt;

namespace Ble
{
    internal class SimulatedGattServerConnection : IBleGattServerConnection
    {
        private readonly SimulatedDataLogger _logger;
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SimulatedGattServerConnection(SimulatedDataLogger logger)
        {
            _logger = logger;
            _logger.Notified += OnNotified;
            State = ConnectionState.Connected;
        }

        public ConnectionState State { get; private set; }

        public Task<IEnumerable<Guid>> ListAllServices()
        {
            CheckConnected();
            return Task.FromResult<IEnumerable<Guid>>(new[]
                { SimulatedDataLogger.DataServiceId, SimulatedDataLogger.InfoServiceId });
        }

        public Task<IEnumerable<Guid>> ListServiceCharacteristics(Guid service)
        {
            CheckConnected();
            if (service == SimulatedDataLogger.DataServiceId)
            {
                return Task.FromResult<IEnumerable<Guid>>(new[]
                    { SimulatedDataLogger.DataCharacteristicId, SimulatedDataLogger.CommandCharacteristicId });
            }
            if (service == SimulatedDataLogger.InfoServiceId)
            {
                return Task.FromResult<IEnumerable<Guid>>(new[] { SimulatedDataLogger.InfoCharacteristicId });
            }
            throw new GattException("Service not found: " + service);
        }

        public Task<byte[]> ReadCharacteristicValue(Guid service, Guid characteristic)
        {
            CheckConnected();
            return Task.FromResult(_logger.Read(service, characteristic));
        }

        public Task<byte[]> WriteCharacteristicValue(Guid service, Guid characteristic, byte[] data)
        {
            CheckConnected();
            _logger.Write(service, characteristic, data);
            return Task.FromResult(data);
        }

        /// <summary>
        /// The service argument is not used and onError is never called: a notification reaches
        /// every subscription to the same characteristic id, whatever service it named, while a
        /// real GATT subscription belongs to one characteristic of one service.
        /// </summary>
        public IDisposable NotifyCharacteristicValue(Guid service, Guid characteristic, Action<byte[]> onNotify,
            Action<Exception> onError = null)
        {
            CheckConnected();
            var subscription = new Subscription(this, characteristic, onNotify);
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            return subscription;
        }

        public Task Disconnect()
        {
            State = ConnectionState.Disconnected;
            _logger.Notified -= OnNotified;
            lock (_subscriptions)
            {
                _subscriptions.Clear();
            }
            return Task.CompletedTask;
        }

        private void OnNotified(Guid characteristic, byte[] value)
        {
            List<Subscription> targets;
            lock (_subscriptions)
            {
                targets = _subscriptions.Where(s => s.Characteristic == characteristic).ToList();
            }
            foreach (var subscription in targets)
            {
                subscription.OnNotify((byte[])value.Clone());
            }
        }

        private void CheckConnected()
        {
            if (State != ConnectionState.Connected)
            {
                throw new GattException("Not connected to " + _logger.Name);
            }
        }

        private class Subscription : IDisposable
        {
            private readonly SimulatedGattServerConnection _owner;

            public Subscription(SimulatedGattServerConnection owner, Guid characteristic, Action<byte[]> onNotify)
            {
                _owner = owner;
                Characteristic = characteristic;
                OnNotify = onNotify;
            }

            public Guid Characteristic { get; }

            public Action<byte[]> OnNotify { get; }

            public void Dispose()
            {
                lock (_owner._subscriptions)
                {
                    _owner._subscriptions.Remove(this);
                }
            }
        }
    }
}
