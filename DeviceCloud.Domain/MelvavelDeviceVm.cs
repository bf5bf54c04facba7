/*
 * Lists a Melvavel device with its owner account, model, location, group and a three-level
 * calibration status.
 */
using Newtonsoft.Json;

namespace DeviceCloud.Domain {
    /// <summary>
    /// Explicit values keep Red at 0, Yellow at 1 and Green at 2 even if members are reordered.
    /// </summary>
    public enum CalibrationStatus {
        Red = 0,
        Yellow = 1,
        Green = 2
    }

    /// <summary>
    /// The Id here stores nothing itself and forwards to the base property, so a DocViewModelBase
    /// reference reads the same value.
    /// </summary>
    public class MelvavelDeviceVm : DocViewModelBase  
    {
        // The document id itself, serialized as "id" like every document's.
        [JsonProperty(PropertyName = "id")]
        public new string Id { get => base.Id; set => base.Id = value; }
        public long AccountId { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceModel { get; set; }
        public string LocationName { get; set; }
        public CalibrationStatus CalibrationStatus { get; set; }
        public string GroupId { get; set; }
    }
}
