/*
 * Converts a cloud DeviceSummaryVm into a DeviceSummaryViewModel. Each channel state goes through
 * its own ToViewModel into a list in the same order, and wifi strength, battery and alarm state
 * are copied unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Xamarin.Device.Channel;
using DeviceCloud.Domain;

namespace Common.Xamarin.Device.Summary
{
    /// <summary>
    /// A device's latest state (DeviceSummaryVm): its channels' readings, battery, wifi and alarm.
    /// </summary>
    public class DeviceSummaryViewModel
    {
        public List<ChannelStateViewModel> Channels { get; set; }
        public double WifiStrength { get; set; }
        public double Battery { get; set; }
        public AlarmState DeviceAlarmState { get; set; }
    }

    public static class DeviceSummaryExtensions
    {
        public static DeviceSummaryViewModel ToViewModel(this DeviceSummaryVm summary)
        {
            // A summary with no channel list gets an empty list rather than null, so a summary
            // converted here can be iterated without a null check.
            return new DeviceSummaryViewModel
            {
                Channels = summary.Channels?.Select(channel => channel.ToViewModel()).ToList() ??
                           new List<ChannelStateViewModel>(),
                WifiStrength = summary.WifiStrength,
                Battery = summary.Battery,
                DeviceAlarmState = summary.DeviceAlarmState
            };
        }
    }
}
