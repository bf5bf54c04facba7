/*
 * Readings over a wavelength span: start, optional end, interval, result mode name and the list of
 * readings.
 */
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
  public class MultipleDataPointResultVm
  {
    public int StartWavelength { get; set; }

    public int? EndWavelength { get; set; }

    public string ResultModeName { get; set; }

    public List<ReadingVm> Readings { get; set; }

    public int Interval { get; set; }
  }
}
