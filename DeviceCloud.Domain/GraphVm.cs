/*
 * Chart request: a required primary series, an optional secondary series, title and axis options,
 * and size and font defaults.
 */
using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain
{
  public class GraphVm
  {
    public GraphVm()
    {
    }

    [Required]
    public DataSeriesVm PrimarySeries { get; set; }

    public DataSeriesVm SecondarySeries { get;set; }

    public string Title { get; set; }

    public string XAxisLabel { get; set; }

    /// <summary>
    /// Defaults to true, so a single shared axis applies unless a caller turns it off.
    /// </summary>
    public bool UseSingleAxis { get; set; } = true;

    public string SingleAxisLabel { get; set; }

    public XAxisType XAxisType { get; set; }

    /// <summary>
    /// Defaults are 600 wide, 450 high, header font 20 and label font 10.
    /// </summary>
    public int Width { get; set; } = 600;

    public int Height { get; set; } = 450;

    public int HeaderFontSize { get; set; } = 20;

    public int LabelFontSize { get; set; } = 10;
  }

  public class DataSeriesVm
  {
    [Required]
    public object Data { get; set; }

    [Required]
    public string XBindingPath { get; set; }

    [Required]
    public string YBindingPath { get; set; }

    public string SeriesLabel { get; set; }
  }
}
