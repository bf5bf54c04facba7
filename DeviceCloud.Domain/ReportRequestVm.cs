/*
 * Describes a report request: the serial numbers, duration and report type, the sections to
 * include, recipients, a custom date range, the requestor and a filter query. Copy returns a
 * shallow clone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain
{
    public class ReportRequestVm : ViewModelBase, ICloneable
    {
        /// <summary>
        /// MemberwiseClone copies only the list reference, so a copy and its original share this
        /// list.
        /// </summary>
        public List<string> SerialNumber { get; set; }
        [Required]
        public ReportDuration Duration { get; set; }
        public ReportType ReportType { get; set; }

        public bool Summary { get; set; }
        public bool Alarm { get; set; }
        public bool Graph { get; set; }
        public bool Detail { get; set; }
        public string Recipients { get; set; }

        public DateTime RequestCreated { get; set; }
        public DateTime? CustomStartDate { get; set; }
        public DateTime? CustomEndDate { get; set; }

        public string Password { get; set; }
        public string Requestor { get; set; }
        public long? UserId { get; set; }
        public string FilterQuery { get; set; } 

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public ReportRequestVm Copy()

        {
            // The cast holds because MemberwiseClone keeps the runtime type.
            return (ReportRequestVm)Clone();
        }

    }
}
