namespace Common.Xamarin.Device
{
    /// <summary>
    /// How often a device logs a reading. The value is the number of minutes, as DeviceVm's
    /// LoggingInterval carries it; FiveMinutes..ThirtyMinutes are other names for Five..Thirty.
    /// </summary>
    public enum LoggingInterval
    {
        OneMinute = 1,
        Five = 5,
        Ten = 10,
        Fifteen = 15,
        Thirty = 30,
        FiveMinutes = Five,
        TenMinutes = Ten,
        FifteenMinutes = Fifteen,
        ThirtyMinutes = Thirty
    }
}
