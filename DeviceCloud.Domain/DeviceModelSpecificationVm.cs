/*
 * Model specification: number, name, firmware level, max, min and low battery thresholds, and for
 * each named channel a data value with its timestamp.
 */
using System;
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
  public class DeviceModelSpecificationVm
  {
    public string ModelNumber { get; set; }

    public string ModelName { get; set; }

    public List<ChannelSpec> ChannelSpecs { get; set; }

    public double MaxBattery { get; set; }

    public double MinBattery { get; set; }

    public double LowBattery { get; set; }

    public string FirmwareLevel { get; set; }
  }

  public class ChannelSpec
  {
    public string ChannelName { get; set; }

    public double Data { get; set; }

    public DateTime Timestamp { get; set; }
  }
}
