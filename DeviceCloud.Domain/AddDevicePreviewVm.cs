/*
 * Holds the recurring charge now, its change, and the total after adding the device.
 */
namespace DeviceCloud.Domain
{
  public class AddDevicePreviewVm
  {
    public double CurrentRecurringCharge { get; set; }

    public double DeltaCharge { get; set; }

    public double FutureRecurringCharge { get; set; }
  }
}
