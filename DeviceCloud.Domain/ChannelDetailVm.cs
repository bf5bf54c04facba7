/*
 * Detail figures for one channel, each already formatted as a string: current reading, then max,
 * min, Mkt and time in alarm over 24 hours and 30 days, plus data type and unit label.
 */
namespace DeviceCloud.Domain
{
  public class ChannelDetailVm
  {
    public string Name { get; set; }

    public string Current { get; set; }

    public string Max24Hour { get; set; }
    public string Max30Day { get; set; }

    public string Min24Hour { get; set; }
    public string Min30Day { get; set; }

    public string Mkt24Hour { get; set; }
    public string Mkt30Day { get; set; }

    public string TimeInAlarm24Hour { get; set; }
    public string TimeInAlarm30Day { get; set; }

    public string DataType { get; set; }
    public string UnitLabel { get; set; }
  }
}
