namespace Common.Xamarin.MinMaxSettings
{
    /// <summary>
    /// One channel's alarm limits as a limits row edits them.
    /// </summary>
    public interface IMinMaxSettings
    {
        string ChannelName { get; }
        double Min { get; set; }
        double Max { get; set; }
        string UnitLabel { get; }
    }
}
