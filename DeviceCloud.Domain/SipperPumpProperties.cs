/*
 * Holds sipper pump settings: manual operation, bidirectional and reversed-direction flags, plus
 * sample and air-gap values.
 */
namespace DeviceCloud.Domain {
    public class SipperPumpProperties {
        public bool ManualOperation { get; set; }
        public bool IsBidirectional { get; set; }
        public bool IsReversePumpDirection { get; set; }
        public long Sample { get; set; }
        public long Airgap { get; set; }
    }
}
