/*
 * Summarizes a trip by device name, serial number and location, and lists the logger channels it
 * covers.
 */
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
    public class TripSummaryVm
    {
        public string Id { get; set; }
        public string DeviceName { get; set; }
        public string SerialNumber { get; set; }
        public long LocationId { get; set; }
        public List<LoggerChannelDetailVm> Channels { get; set; }
    }
}
