using System;
using System.Collections.Generic;

namespace BridaRa.ViewModels
{
    /// <summary>
    /// A GATT service of a connected logger with its characteristics in the order the device lists them.
    /// </summary>
    public class BleGattServiceViewModel
    {
        /// <summary>The logger's data service: characteristic 0 notifies data, 1 takes commands and the configuration.</summary>
        public static readonly Guid DataServiceGuid = new Guid("4aeab230-9aa6-4ca8-9329-1154c1d88d51");

        public BleGattServiceViewModel(Guid guid)
        {
            Guid = guid;
            Characteristic = new List<BleGattCharacteristicViewModel>();
        }

        public Guid Guid { get; }

        /// <summary>The service UUID as lower-case text, for example "4aeab230-9aa6-4ca8-9329-1154c1d88d51".</summary>
        public string Id => Guid.ToString();

        public List<BleGattCharacteristicViewModel> Characteristic { get; }
    }
}
