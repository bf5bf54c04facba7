/*
 * Device model record with battery thresholds and per-channel ranges, plus shallow copy helpers on
 * both classes.
 */
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
  public class DeviceModelVm
  {
    public long Id { get; set; }
    public string Model { get; set; }
    public string Alias { get; set; }
    public string Name { get; set; }
    public int? DeviceType { get; set; }
    public double MaxBattery { get; set; }
    public double MinBattery { get; set; }
    public double LowBattery { get; set; }

    [Attributes.Skippable]
    public List<ChannelSpecificationVm> ChannelSpecifications { get; set; }

    /// <summary>
    /// MemberwiseClone copies fields only, so a clone shares this ChannelSpecifications list, and
    /// changing its items changes both.
    /// </summary>
    public object Clone()
    {
      return MemberwiseClone();
    }

    /// <summary>
    /// Typed wrapper over Clone; the cast holds because MemberwiseClone keeps the runtime type.
    /// </summary>
    public DeviceModelVm Copy()
    {
      return (DeviceModelVm)Clone();
    }
  }

  public class ChannelSpecificationVm
  {
    public string ChannelName { get; set; }
    public string DataType { get; set; }
    public double Max { get; set; }
    public double Min { get; set; }

    public object Clone()
    {
      return MemberwiseClone();
    }

    public ChannelSpecificationVm Copy()
    {
      return (ChannelSpecificationVm)Clone();
    }
  }
}
