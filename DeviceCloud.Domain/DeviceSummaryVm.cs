/*
 * Summary of one device: name, location, temperature scale, current state of each channel, Wi-Fi
 * strength, battery, overall alarm state and time of the last reading.
 */
using System;
using System.Collections.Generic;
using DeviceCloud.Domain.Attributes;

namespace DeviceCloud.Domain
{
  public class DeviceSummaryVm : ViewModelBase
  {
    public string DeviceName { get; set; }

    public long LocationId { get; set; }

    public string LocationName { get; set; }

    public string SerialNumber { get; set; }

    public string FahrenheitOrCelsius { get; set; }

    [OneToOneComparable]
    public List<ChannelStateVm> Channels { get; set; }

    public double WifiStrength { get; set; }

    public double Battery { get; set; }

    public AlarmState DeviceAlarmState { get; set; }

    public DateTime LastTimestamp { get; set; }
  }
}
