/*
 * Plot-ready curve: names of the axis units and a list of points, each a pair of doubles.
 */
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
  public class DataCurve
  {
    public string XUnitsName { get; set; }
    public string YUnitsName { get; set; }
    public List<DataPoint> Points { get; set; }
  }

  public class DataPoint
  {
    public double XValue { get; set; }
    public double YValue { get; set; }
  }
}
