/*
 * Upload request for a device data file: owner account, device serial, requestor and raw bytes.
 */
namespace DeviceCloud.Domain
{
  public class DeviceDataFileUploadRequestVm
  {
    public long AccountId { get; set; }

    public string SerialNumber { get; set; }

    public string Requestor { get; set; }

    public byte[] Contents { get; set; }
  }
}
