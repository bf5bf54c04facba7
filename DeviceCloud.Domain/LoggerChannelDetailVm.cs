/*
 * Logger channel summary with min, max, Kmt and time in alarm as text.
 */
namespace DeviceCloud.Domain
{
  public class LoggerChannelDetailVm
  {
    public string Name { get; set; }

    public string Min { get; set; }
    public string Max { get; set; }

    public string Kmt { get; set; }
    public string TimeInAlarm { get; set; }
  }
}
