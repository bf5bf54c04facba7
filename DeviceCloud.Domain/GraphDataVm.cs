/*
 * Graph input: device readings as data series and alarms as events.
 */
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
  public class GraphDataVm
  {
    public List<DeviceDataVm> DataSeries { get; set; }
    public List<DeviceAlarmVm> EventSeries { get; set; }
  }
}
