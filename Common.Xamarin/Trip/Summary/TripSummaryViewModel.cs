/*
 * Converts a cloud TripSummaryVm into a TripSummaryViewModel, copying the trip's id, device name,
 * serial number and location. Each channel detail becomes a TripChannelSummaryViewModel. Min, Max,
 * Kmt and TimeInAlarm stay the strings the cloud sent, with no parsing or formatting.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceCloud.Domain;
using Xamarin.Forms;

namespace Common.Xamarin.Trip.Summary
{
    /// <summary>
    /// Per-channel statistics of a trip (TripSummaryVm).
    /// </summary>
    public class TripSummaryViewModel
    {
        public string Id { get; set; }
        public string DeviceName { get; set; }
        public string SerialNumber { get; set; }
        public long LocationId { get; set; }
        public List<TripChannelSummaryViewModel> Channels { get; set; }
    }

    /// <summary>
    /// One channel's statistics as text (LoggerChannelDetailVm), with the colours a summary shows
    /// its maximum, minimum and kinetic mean in.
    /// </summary>
    public class TripChannelSummaryViewModel
    {
        public string Name { get; set; }
        public string Min { get; set; }
        public string Max { get; set; }
        public string Kmt { get; set; }
        public string TimeInAlarm { get; set; }
        /// <summary>
        /// The conversion below does not set these three colours, so they keep their default value
        /// until other code assigns them.
        /// </summary>
        public Color MinReadingColor { get; set; }
        public Color MaxReadingColor { get; set; }
        public Color KmtReadingColor { get; set; }
    }

    public static class TripSummaryExtensions
    {
        public static TripSummaryViewModel ToViewModel(this TripSummaryVm summary)
        {
            // A null channel list becomes an empty list. Otherwise the channels keep the cloud's
            // order.
            return new TripSummaryViewModel
            {
                Id = summary.Id,
                DeviceName = summary.DeviceName,
                SerialNumber = summary.SerialNumber,
                LocationId = summary.LocationId,
                Channels = summary.Channels?.Select(channel => new TripChannelSummaryViewModel
                {
                    Name = channel.Name,
                    Min = channel.Min,
                    Max = channel.Max,
                    Kmt = channel.Kmt,
                    TimeInAlarm = channel.TimeInAlarm
                }).ToList() ?? new List<TripChannelSummaryViewModel>()
            };
        }
    }
}
