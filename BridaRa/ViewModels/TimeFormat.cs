namespace BridaRa.ViewModels
{
    /// <summary>
    /// A duration as the logger reports it in days, hours and minutes.
    /// </summary>
    public class TimeFormat
    {
        public int Days { get; set; }

        public int Hours { get; set; }

        public int Minutes { get; set; }
    }
}
