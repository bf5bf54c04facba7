/*
 * Holds a user's unit preference for one data type: unit name, label, unit id and resolution.
 */
namespace DeviceCloud.Domain {
    public class UserPreferenceVm : ViewModelBase  {
        public long UserId { get; set; }
        public string DataTypeName { get; set; }
        public string UnitName { get; set; }
        public string UnitLabel { get; set; }
        public int UoMId { get; set; }
        public int Resolution { get; set; }
    }
}
