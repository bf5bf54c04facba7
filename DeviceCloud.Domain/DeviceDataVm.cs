/*
 * Single timestamped numeric reading for one channel of a device; the account id may be null.
 */
using System;

namespace DeviceCloud.Domain
{
  public class DeviceDataVm : ViewModelBase
  {
    public long? AccountId { get; set; }
    public string Channel { get; set; }
    public string SerialNumber { get; set; }
    public DateTime Timestamp { get; set; }
    public double Data { get; set; }
  }
}
