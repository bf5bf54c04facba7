/*
 * Pump model with its allowed tubing sizes and flow units as strings.
 */
namespace DeviceCloud.Domain
{
  public class PumpDeviceModelVm
  {
    public string Model { get; set; }

    public string[] TubingSizes { get; set; }

    public string[] FlowUnits { get; set; }
  }
}
