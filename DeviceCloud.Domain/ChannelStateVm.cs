/*
 * Latest reading of one channel as text, with its timestamp, alarm state, data type and unit.
 */
using System;

namespace DeviceCloud.Domain
{
  public class ChannelStateVm
  {
    public string Name { get; set; }

    public string Reading { get; set; }

    public DateTime Timestamp { get; set; }

    public AlarmState AlarmState { get; set; }

    public string DataType { get; set; }
    public string UnitLabel { get; set; }
  }
}
