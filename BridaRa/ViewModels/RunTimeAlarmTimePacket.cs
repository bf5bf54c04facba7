namespace BridaRa.ViewModels
{
    /// <summary>
    /// The first packet (0x03) of a trip dump: how long the trip ran, how long each channel was in
    /// alarm, how many readings and alarm events follow.
    /// </summary>
    public class RunTimeAlarmTimePacket
    {
        public TimeFormat RunTime { get; set; }

        public TimeFormat CH1AlarmTime { get; set; }

        public TimeFormat CH2AlarmTime { get; set; }

        public int DataPointsCount { get; set; }

        public bool IsAlarmWrapped { get; set; }

        public int AlarmEventsCount { get; set; }
    }
}
