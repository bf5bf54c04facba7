/*
 * Wraps a DeviceAlarmVm for display and converts it back. The two extension methods copy the wire
 * fields across in both directions. DeviceSettings, AlarmState and the computed properties are
 * marked JsonIgnore and never copied. After ToViewModel, callers must assign DeviceSettings before
 * ChannelNumber, the unit fallback and Color can find the event's channel. Without settings these
 * give an empty number, the alarm's own unit only, and grey.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DeviceCloud.Domain;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Common.Xamarin.Device.Alarm
{
    /// <summary>
    /// An alarm event of a device (DeviceAlarmVm). EventType is the AlarmState as its number. Given
    /// the device's settings, it also tells which channel number the event is on, its value with the
    /// unit, and the colour of that value: orange outside the channel's limits, green within, grey
    /// when there is no number to compare.
    /// </summary>
    public class DeviceAlarmViewModel
    {
        private static readonly Color InLimitsColor = Color.FromHex("#8DC63F");
        private static readonly Color OutOfLimitsColor = Color.FromHex("#FF6F42");
        private static readonly Color NoValueColor = Color.FromHex("#787878");

        public long Id { get; set; }
        public long AccountId { get; set; }
        public string SerialNumber { get; set; }
        public string Channel { get; set; }

        [JsonIgnore]
        public AlarmState AlarmState { get; set; }

        /// <summary>
        /// This is the serialized number behind AlarmState, and any int converts, even one that no
        /// AlarmState member names.
        /// </summary>
        public int EventType
        {
            get => (int)AlarmState;
            set => AlarmState = (AlarmState)value;
        }

        public DateTime Timestamp { get; set; }
        public string AlarmData { get; set; }
        public string Comments { get; set; }
        public List<AlarmCommentThreadItemVm> CommentThread { get; set; }
        public string DataType { get; set; }
        public string UnitLabel { get; set; }
        public UiType? UiType { get; set; }

        /// <summary>
        /// The device's channel settings; the event's own channel is found among them by name.
        /// </summary>
        [JsonIgnore]
        public List<DeviceSettingVm> DeviceSettings { get; set; }

        [JsonIgnore]
        public string ChannelNumber
        {
            get
            {
                var setting = ChannelSetting;
                // Setting channels count from 0 while the shown number counts from 1; for example,
                // Channel 0 shows as "1".
                return setting == null ? string.Empty : (setting.Channel + 1).ToString(CultureInfo.InvariantCulture);
            }
        }

        [JsonIgnore]
        public string EventData
        {
            get
            {
                if (string.IsNullOrEmpty(AlarmData))
                {
                    return string.Empty;
                }

                // The alarm's own UnitLabel wins, and the setting's label is used only when that
                // is null; an empty string still wins. Example: "5.2" with setting label "°C"
                // gives "5.2°C".
                return AlarmData + (UnitLabel ?? ChannelSetting?.UnitLabel);
            }
        }

        [JsonIgnore]
        public Color Color
        {
            get
            {
                var setting = ChannelSetting;
                // Parsed with the invariant culture, so "5.2" works whatever the phone's locale,
                // but "5,2" does not parse and the colour is grey.
                if (setting == null || !double.TryParse(AlarmData, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                {
                    return NoValueColor;
                }

                // Min and Max are inclusive. With limits 2 to 8, 8 is green and 8.5 is orange.
                return value < setting.Min || value > setting.Max ? OutOfLimitsColor : InLimitsColor;
            }
        }

        /// <summary>
        /// Returns the first setting whose ChannelName equals Channel exactly, case included. It is
        /// null when there are no settings or no name matches.
        /// </summary>
        private DeviceSettingVm ChannelSetting => DeviceSettings?.FirstOrDefault(setting => setting.ChannelName == Channel);
    }

    public static class DeviceAlarmExtensions
    {
        /// <summary>
        /// The new view model's DeviceSettings is left null, so the caller assigns it.
        /// </summary>
        public static DeviceAlarmViewModel ToViewModel(this DeviceAlarmVm alarm)
        {
            return new DeviceAlarmViewModel
            {
                Id = alarm.Id,
                AccountId = alarm.AccountId,
                SerialNumber = alarm.SerialNumber,
                Channel = alarm.Channel,
                EventType = alarm.EventType,
                Timestamp = alarm.Timestamp,
                AlarmData = alarm.AlarmData,
                Comments = alarm.Comments,
                CommentThread = alarm.CommentThread,
                DataType = alarm.DataType,
                UnitLabel = alarm.UnitLabel,
                UiType = alarm.UiType
            };
        }

        /// <summary>
        /// Only wire fields travel back; settings and display values stay on the view model.
        /// </summary>
        public static DeviceAlarmVm ToNetModel(this DeviceAlarmViewModel alarm)
        {
            return new DeviceAlarmVm
            {
                Id = alarm.Id,
                AccountId = alarm.AccountId,
                SerialNumber = alarm.SerialNumber,
                Channel = alarm.Channel,
                EventType = alarm.EventType,
                Timestamp = alarm.Timestamp,
                AlarmData = alarm.AlarmData,
                Comments = alarm.Comments,
                CommentThread = alarm.CommentThread,
                DataType = alarm.DataType,
                UnitLabel = alarm.UnitLabel,
                UiType = alarm.UiType
            };
        }
    }
}
