/*
 * Pump hardware info: RPM and string arrays for model, adapter and connection.
 */
namespace DeviceCloud.Domain
{
  public class PumpDeviceInfoVm
  {
    public int Rpm { get; set; }

    public string[] Model { get; set; }

    public string[] Adapter { get; set; }

    public string[] Connection { get; set; }
  }
}
