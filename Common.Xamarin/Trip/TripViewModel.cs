using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Xamarin.Device.Alarm;
using Common.Xamarin.Trip.Setting;
using Common.Xamarin.User.Preferences;
using DeviceCloud.Domain;

namespace Common.Xamarin.Trip
{
    /// <summary>
    /// A trip: what one logger recorded between StartDate and EndDate, with the limits it ran under.
    /// The upload data and events are filled only for a trip read from a logger.
    /// </summary>
    public class TripViewModel
    {
        public string Id { get; set; }
        public long AccountId { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public long DeviceModelId { get; set; }
        public long LocationId { get; set; }
        public bool IsAlarmEnabled { get; set; }

        /// <summary>
        /// Minutes between readings.
        /// </summary>
        public int LoggingInterval { get; set; }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public ObservableCollection<TripSettingViewModel> Settings { get; set; } = new ObservableCollection<TripSettingViewModel>();
        public ObservableCollection<DeviceDataVm> TripUploadData { get; set; }
        public ObservableCollection<DeviceAlarmViewModel> TripUploadEvents { get; set; }

        /// <summary>
        /// Where the trip's stored events can be read (one GET, JSON list of DeviceAlarmVm).
        /// </summary>
        public string TripUploadEventsUrl { get; set; }

        public bool IsDeleted { get; set; }
    }

    public static class TripExtensions
    {
        /// <summary>
        /// The settings take their unit labels from <paramref name="userPreferences"/>.
        /// </summary>
        public static TripViewModel ToViewModel(this TripVm trip, List<UserPreferenceViewModel> userPreferences)
        {
            return new TripViewModel
            {
                Id = trip.Id,
                AccountId = trip.AccountId,
                Name = trip.Name,
                SerialNumber = trip.SerialNumber,
                DeviceModelId = trip.DeviceModelId,
                LocationId = trip.LocationId,
                IsAlarmEnabled = trip.IsAlarmEnabled,
                LoggingInterval = trip.LoggingInterval,
                StartDate = trip.StartTime,
                EndDate = trip.EndTime,
                Settings = new ObservableCollection<TripSettingViewModel>(
                    (trip.TripSettings ?? Enumerable.Empty<TripSettingVm>())
                    .Select(setting => setting.ToViewModel(userPreferences))),
                TripUploadEventsUrl = trip.TripUploadEventsUrl,
                IsDeleted = trip.IsDeleted
            };
        }

        public static TripVm ToTripVm(this TripViewModel trip)
        {
            return new TripVm
            {
                Id = trip.Id,
                AccountId = trip.AccountId,
                Name = trip.Name,
                SerialNumber = trip.SerialNumber,
                DeviceModelId = trip.DeviceModelId,
                LocationId = trip.LocationId,
                IsAlarmEnabled = trip.IsAlarmEnabled,
                LoggingInterval = trip.LoggingInterval,
                StartTime = trip.StartDate,
                EndTime = trip.EndDate,
                TripSettings = trip.Settings?.Select(setting => setting.ToNetModel()).ToList(),
                TripUploadEventsUrl = trip.TripUploadEventsUrl,
                IsDeleted = trip.IsDeleted
            };
        }
    }
}
