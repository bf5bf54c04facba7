/*
 * Maps a trip's per-channel limits between the cloud TripSettingVm and TripSettingViewModel. The
 * view model keeps the user-preference list it was built with and looks its unit label up on every
 * read, matching DataType against each preference's DataTypeName. The label is never sent back:
 * ToNetModel copies only the stored fields, and JSON serialisation skips it.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Xamarin.MinMaxSettings;
using Common.Xamarin.User.Preferences;
using DeviceCloud.Domain;
using Newtonsoft.Json;

namespace Common.Xamarin.Trip.Setting
{
    /// <summary>
    /// The limits of one channel of a trip (TripSettingVm). Its unit label is the user's preferred
    /// unit for the channel's data type.
    /// </summary>
    public class TripSettingViewModel : IMinMaxSettings
    {
        /// <summary>
        /// The constructor stores this reference, not a copy, so preferences added to or changed in
        /// that list later show up in UnitLabel.
        /// </summary>
        private readonly List<UserPreferenceViewModel> _userPreferences;

        public TripSettingViewModel(List<UserPreferenceViewModel> userPreferences)
        {
            _userPreferences = userPreferences;
        }

        public long AccountId { get; set; }
        public string TripId { get; set; }
        public string DataType { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public string ChannelName { get; set; }
        public string Alias { get; set; }

        /// <summary>
        /// The first preference whose DataTypeName equals DataType exactly (ordinal,
        /// case-sensitive) wins. With no list, or with no match, the label is null, and
        /// IMinMaxSettings users see no unit.
        /// </summary>
        [JsonIgnore]
        public string UnitLabel => _userPreferences?.FirstOrDefault(preference => preference.DataTypeName == DataType)?.UnitLabel;
    }

    public static class TripSettingExtensions
    {
        /// <summary>
        /// Every setting of one trip is built with the same preference list, so all of them share
        /// one lookup source.
        /// </summary>
        public static TripSettingViewModel ToViewModel(this TripSettingVm setting, List<UserPreferenceViewModel> userPreferences)
        {
            return new TripSettingViewModel(userPreferences)
            {
                AccountId = setting.AccountId,
                TripId = setting.TripId,
                DataType = setting.DataType,
                Min = setting.Min,
                Max = setting.Max,
                ChannelName = setting.ChannelName,
                Alias = setting.Alias
            };
        }

        public static TripSettingVm ToNetModel(this TripSettingViewModel setting)
        {
            return new TripSettingVm
            {
                AccountId = setting.AccountId,
                TripId = setting.TripId,
                DataType = setting.DataType,
                Min = setting.Min,
                Max = setting.Max,
                ChannelName = setting.ChannelName,
                Alias = setting.Alias
            };
        }
    }
}
