/*
 * Turns an alarm state into the display text shown for it, read from the app's string resources.
 * Several states share one text, and any state not listed maps to an empty string rather than
 * throwing.
 */
using DeviceCloud.Domain;
using BridaRa.Services;
using Xamarin.Forms;

namespace BridaRa.Helper
{
    public static class Extensions
    {
        public static string GetName(this AlarmState alarmState)
        {
            switch (alarmState)
            {
                case AlarmState.Acknowledged:
                    return StringResources.AlarmAcknowledged;
                case AlarmState.ConnectionLost:
                    return StringResources.ConnectionLost;
                case AlarmState.ConnectionRestored:
                    return StringResources.ConnectionRestored;
                case AlarmState.LowBattery:
                    return StringResources.LowBattery;
                case AlarmState.ReadingHigh:
                    return StringResources.HighTemperature;
                case AlarmState.ReadingLow:
                    return StringResources.LowTemperature;
                // Both crossing directions share one text, so the direction is not shown in it.
                case AlarmState.CrossedHigh:
                case AlarmState.CrossedLow:
                    return StringResources.AlarmIn;
                // Both recovered-reading states likewise share one text.
                case AlarmState.ReadingCorrect:
                case AlarmState.ReadingCorrected:
                    return StringResources.AlarmOut;
                case AlarmState.Normal:
                    return StringResources.NoAlarm;
                case AlarmState.SettingsChanged:
                    return StringResources.SettingsChanged;
                case AlarmState.DeviceCheck:
                    return StringResources.DeviceCheck;
                // Any other state, including one added to the enum later, gives an empty string,
                // so callers show blank text instead of failing.
                default:
                    return string.Empty;
            }
        }
    }
}
