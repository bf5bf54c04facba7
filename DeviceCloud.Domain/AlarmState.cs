/*
 * The alarm and event states of the device cloud, each with a fixed number.
 */
namespace DeviceCloud.Domain
{
    /// <summary>
    /// A channel's or an event's alarm state; the number is what DeviceAlarmVm.EventType carries.
    /// </summary>
    public enum AlarmState
    {
        /// <summary>
        /// The numbers are written out so that a stored or received value keeps its meaning;
        /// reordering or inserting members would change which state a number reads as. A number
        /// outside 0 to 32 still casts to AlarmState but matches no named member.
        /// </summary>
        Unknown = 0,
        Ok = 1,
        Normal = 2,
        Configured = 3,
        Limbo = 4,
        StartPending = 5,
        IP = 6,
        Complete = 7,
        Hi1 = 8,
        Hi2 = 9,
        Lo1 = 10,
        Lo2 = 11,
        AlarmAccepted = 12,
        AlarmTooShort = 13,
        SensorFault = 14,
        TimeGap = 15,
        Acknowledged = 16,
        ConnectionLost = 17,
        ConnectionRestored = 18,
        LowBattery = 19,
        ReadingHigh = 20,
        ReadingLow = 21,
        CrossedHigh = 22,
        CrossedLow = 23,
        ReadingCorrect = 24,
        ReadingCorrected = 25,
        SettingsChanged = 26,
        DeviceCheck = 27,
        TemperatureHckWasAboveMaxForSpecifiedDelay = 28,
        TemperatureHckWasBelowMinForSpecifiedDelay = 29,
        HumidityLckWasAboveMaxForSpecifiedDelay = 30,
        HumidityLckWasAboveMinForSpecifiedDelay = 31,
        HumidityLckWasBelowMinForSpecifiedDelay = 32
    }
}
