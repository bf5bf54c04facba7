/*
 * Sets a minimum and maximum for one data type on a trip channel, with an alias, per account.
 */
namespace DeviceCloud.Domain {
    public class TripSettingVm {
        public long AccountId { get; set; }
        public string TripId { get; set; }
        public string DataType { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public string ChannelName { get; set; }
        public string Alias { get; set; }
    }
}
