namespace Common.DeviceCloud.APIClient.Models
{
    /// <summary>
    /// The answer to a verified serial number and key.
    /// </summary>
    public class VerifyDeviceVm
    {
        /// <summary>
        /// The device's model, a DeviceModelVm as JSON.
        /// </summary>
        public string Model { get; set; }
    }
}
