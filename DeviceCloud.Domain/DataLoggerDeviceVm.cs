/*
 * Data logger registration: account, serial number, device key, model id and firmware version.
 */
namespace DeviceCloud.Domain
{
  public class DataLoggerDeviceVm : ViewModelBase
  {
    public long AccountId { get; set; }
    public string SerialNumber { get; set; }
    public string DeviceKey { get; set; }
    public long DeviceModelId { get; set; }
    public string FirmwareVersion { get; set; }
  }
}
