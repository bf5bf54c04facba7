/*
 * Stores a Melvavel device's document: account, identity, location, firmware, calibration expiry,
 * lamp life and group, with a soft-delete flag.
 */
using DeviceCloud.Domain.Attributes;
using System;
using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain
{
    public class MelvavelDeviceDocVm : DocViewModelBase
    {
        public long AccountId { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceKey { get; set; }
        public string DeviceModelId { get; set; }
        public string Name { get; set; }
        public string LocationName { get; set; }
        public bool IsDeleted { get; set; }

        public string FirmwareVersion { get; set; }
        public DateTime CalibrationExpirationDate { get; set; }
        public double LampLife { get; set; }

        public string GroupId { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy of the runtime type, including members inherited
        /// from DocViewModelBase.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// The cast holds because Clone copies the object's own runtime type.
        /// </summary>
        public MelvavelDeviceDocVm Copy()

        {
            return (MelvavelDeviceDocVm)Clone();
        }
    }
}
