/*
 * Detail view of one device: name, description, location, temperature scale, per-channel detail
 * rows, Wi-Fi strength, battery and overall alarm state.
 */
using System.Collections.Generic;
using DeviceCloud.Domain.Attributes;

namespace DeviceCloud.Domain
{
  public class DeviceDetailVm
  {
    public string DeviceName { get; set; }

    public string DeviceDescription { get; set; }

    public long LocationId { get; set; }

    public string LocationName { get; set; }

    public string SerialNumber { get; set; }

    public string FahrenheitOrCelsius { get; set; }

    [OneToOneComparable]
    public List<ChannelDetailVm> Channels { get; set; }

    public double WifiStrength { get; set; }

    public double Battery { get; set; }

    public AlarmState DeviceAlarmState { get; set; }
  }
}
