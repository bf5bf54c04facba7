/*
 * Records a user's device registration: platform, handle, registration id, tags and whether it is
 * active.
 */
namespace DeviceCloud.Domain {
    public class UserDeviceRegistrationVm : ViewModelBase {
        public long Id { get; set; }
        public long UserId { get; set; }
        public string RegistrationId { get; set; }
        public string Platform { get; set; }
        public string Handle { get; set; }
        public string Tags { get; set; }
        public bool IsActive { get; set; }
    }
}
