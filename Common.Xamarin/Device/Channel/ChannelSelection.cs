namespace Common.Xamarin.Device.Channel
{
    /// <summary>
    /// How a channel shows in a channel picker: not chosen, chosen, or chosen while in alarm.
    /// </summary>
    public enum ChannelSelection
    {
        Unselected,
        Selected,
        PartialAlarm
    }
}
