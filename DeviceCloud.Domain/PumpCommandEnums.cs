/*
 * Defines the pump command codes, together with string constants for flow direction and dispense
 * mode.
 */
namespace DeviceCloud.Domain
{

    public static class FlowDir {
        public const string Clockwise = "Clockwise";
        /// <summary>
        /// The value is spelled "Counterclockwise" with a lowercase c, unlike the member name.
        /// </summary>
        public const string CounterClockwise = "Counterclockwise";
    }

    /// <summary>
    /// Every member has an explicit number, so the codes stay fixed even if members are reordered.
    /// </summary>
    public enum PumpCommandType {
        Run = 0,
        Pause = 1,
        StopResetDisp = 2,
        Remote = 3,
        Local = 4,
        ClearCumVol = 5,
        CW = 6,
        CCW = 7,
        ContDisp = 8,
        TimeDisp = 9,
        VolDisp = 10,
        TubeSize = 11,
        FlowUnits = 12,
        FlowRate = 13,
        DispVol = 14,
        DispOnSec = 15,
        DispOffSec = 16,
        BatchCntTot = 17,
        UTC = 18,
        Timestamp = 19,
        NeedInfo = 20
    }

    public static class DispenseMode {
        public const string Continuous = "Continuous";
        public const string Time = "Time";
        public const string Volume = "Volume";
    }
}
