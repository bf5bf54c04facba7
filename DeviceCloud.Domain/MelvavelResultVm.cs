/*
 * Holds a Melvavel measurement result: its method mode, device model and serial number, location,
 * user, method id and date, with parameters, a nested list of readings and a curve.
 */
using DeviceCloud.Domain.Attributes;
using System;
using System.Collections.Generic;

namespace DeviceCloud.Domain {
    public class MelvavelResultVm {
        #region Properties

        public string Name { get; set; }
        public long AccountId { get; set; }
        public string MethodModeName { get; set; }
        public string DeviceModelName { get; set; }
        public string SerialNumber { get; set; }
        public string LocationName { get; set; }
        public bool IsDeleted { get; set; }
        public string Username { get; set; }
        public long MethodId { get; set; }

        public DateTime Date { get; set; }
        /// <summary>
        /// These three members are marked Skippable, so the change comparison leaves them out.
        /// </summary>
        [Skippable]
        public List<KeyValuePair<string, string>> Parameters { get; set; }
        [Skippable]
        public List<List<ReadingVm>> DataTable { get; set; }
        [Skippable]
        public DataCurve Curve { get; set; }

        #endregion
    }
}
