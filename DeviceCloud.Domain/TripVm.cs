using System;
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
    /// <summary>
    /// An uploaded trip; its fields are the form fields of the upload.
    /// </summary>
    public class TripVm
    {
        public string Id { get; set; }
        public long AccountId { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public long DeviceModelId { get; set; }
        public long LocationId { get; set; }
        public int LoggingInterval { get; set; }
        public bool IsAlarmEnabled { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public List<TripSettingVm> TripSettings { get; set; }
        /// <summary>
        /// Absolute address of the trip's events, read without authorization.
        /// </summary>
        public string TripUploadEventsUrl { get; set; }
        public bool IsDeleted { get; set; }
    }
}
