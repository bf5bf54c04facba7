// Stand-in for the device cloud's data store: accounts, users, locations, device models, devices,
// readings, alarms, trips and report requests, held in memory and seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using DeviceCloud.Domain;

namespace DeviceCloudServer
{
    public class ChannelProfile
    {
        public string Channel { get; set; }
        public double Base { get; set; }
        public double Amplitude { get; set; }
        public double Noise { get; set; }
        public int ExcursionEveryHours { get; set; }
        public int ExcursionHours { get; set; }
        public double Excursion { get; set; }
    }

    public class FactoryEntry
    {
        public string SerialNumber { get; set; }
        public string DeviceKey { get; set; }
        public long DeviceModelId { get; set; }
    }

    public class UserRecord
    {
        public UserVm User { get; set; }
        public string Password { get; set; }
        public List<long> LocationIds { get; set; } = new List<long>();
    }

    public class DeviceRecord
    {
        public DeviceVm Device { get; set; }
        public List<DeviceSettingVm> Settings { get; set; } = new List<DeviceSettingVm>();
        public List<ChannelProfile> Profiles { get; set; } = new List<ChannelProfile>();
        /// <summary>Readings exist from here on (a year before the server's start for seeded devices).</summary>
        public DateTime ReadingsFrom { get; set; }
        /// <summary>Readings stop here (a device that no longer reports).</summary>
        public DateTime ReadingsTo { get; set; } = DateTime.MaxValue;
    }

    public class TripRecord
    {
        public TripVm Trip { get; set; }
        public List<DeviceDataVm> Data { get; set; } = new List<DeviceDataVm>();
        public List<DeviceAlarmVm> Events { get; set; } = new List<DeviceAlarmVm>();
    }

    public class CloudState
    {
        private class SeedUser : UserVm { public List<long> LocationIds { get; set; } }
        private class SeedDevice : DeviceVm
        {
            public List<DeviceSettingVm> Settings { get; set; }
            public List<ChannelProfile> Profiles { get; set; }
            public int StoppedHoursBeforeStart { get; set; }
        }
        private class SeedTrip : TripVm
        {
            public int StartHoursBeforeStart { get; set; }
            public int DurationHours { get; set; }
            public List<TripSettingVm> Settings { get; set; }
            public List<ChannelProfile> Profiles { get; set; }
        }
        private class Seed
        {
            public List<AccountVm> Accounts { get; set; }
            public List<UserPreferenceVm> Preferences { get; set; }
            public List<SeedUser> Users { get; set; }
            public List<LocationVm> Locations { get; set; }
            public List<DeviceModelVm> DeviceModels { get; set; }
            public List<FactoryEntry> Factory { get; set; }
            public List<SeedDevice> Devices { get; set; }
            public List<SeedTrip> Trips { get; set; }
        }

        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        public readonly object Lock = new object();
        public DateTime Start { get; } = DateTime.Now;
        public List<AccountVm> Accounts { get; private set; }
        public List<UserPreferenceVm> PreferenceTemplate { get; private set; }
        public List<UserRecord> Users { get; } = new List<UserRecord>();
        public List<LocationVm> Locations { get; private set; }
        public List<DeviceModelVm> Models { get; private set; }
        public List<FactoryEntry> Factory { get; private set; }
        public List<DeviceRecord> Devices { get; } = new List<DeviceRecord>();
        public List<TripRecord> Trips { get; } = new List<TripRecord>();
        public Dictionary<string, long> Tokens { get; } = new Dictionary<string, long>();
        public List<ReportRequestVm> Reports { get; } = new List<ReportRequestVm>();
        public List<PasswordResetVm> PasswordResets { get; } = new List<PasswordResetVm>();
        /// <summary>Comments added to alarms (alarms themselves are derived from readings), by alarm id.</summary>
        public Dictionary<long, DeviceAlarmVm> AlarmEdits { get; } = new Dictionary<long, DeviceAlarmVm>();
        private long _nextId = 1000;

        public long NextId() => ++_nextId;

        public static CloudState Load(string seedPath)
        {
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), Json);
            var state = new CloudState
            {
                Accounts = seed.Accounts,
                PreferenceTemplate = seed.Preferences,
                Locations = seed.Locations,
                Models = seed.DeviceModels,
                Factory = seed.Factory
            };
            foreach (var u in seed.Users)
            {
                var password = u.Password;
                u.Password = null;
                var user = JsonSerializer.Deserialize<UserVm>(JsonSerializer.Serialize<UserVm>(u, Json), Json);
                user.CreatedAt = state.Start.AddDays(-365);
                user.UserPreferences = state.NewPreferences(user.Id);
                state.Users.Add(new UserRecord { User = user, Password = password, LocationIds = u.LocationIds ?? new List<long>() });
            }
            foreach (var d in seed.Devices)
            {
                var device = JsonSerializer.Deserialize<DeviceVm>(JsonSerializer.Serialize<DeviceVm>(d, Json), Json);
                device.Id = state.NextId();
                device.CreatedAt = state.Start.AddDays(-365);
                // A seeded device has a full year of readings at once because readings here are
                // computed from the time, not collected from a device.
                var record = new DeviceRecord { Device = device, Profiles = d.Profiles, ReadingsFrom = state.Start.AddDays(-365) };
                if (d.StoppedHoursBeforeStart > 0) record.ReadingsTo = state.Start.AddHours(-d.StoppedHoursBeforeStart);
                foreach (var s in d.Settings)
                {
                    s.Id = state.NextId();
                    s.SerialNumber = device.SerialNumber;
                    s.AccountId = device.AccountId;
                    s.SentToDevice = true;
                    record.Settings.Add(s);
                }
                state.Devices.Add(record);
            }
            foreach (var t in seed.Trips)
            {
                var trip = JsonSerializer.Deserialize<TripVm>(JsonSerializer.Serialize<TripVm>(t, Json), Json);
                trip.Id = "trip-" + state.NextId();
                trip.StartTime = Align(state.Start.AddHours(-t.StartHoursBeforeStart), trip.LoggingInterval);
                trip.EndTime = trip.StartTime.AddHours(t.DurationHours);
                trip.TripSettings = t.Settings;
                foreach (var s in trip.TripSettings)
                {
                    s.AccountId = trip.AccountId;
                    s.TripId = trip.Id;
                }
                var record = new TripRecord { Trip = trip };
                foreach (var p in t.Profiles)
                    for (var time = trip.StartTime; time <= trip.EndTime; time = time.AddMinutes(trip.LoggingInterval))
                        record.Data.Add(new DeviceDataVm { AccountId = trip.AccountId, SerialNumber = trip.SerialNumber, Channel = p.Channel, Timestamp = time, Data = Reading(trip.SerialNumber, p, time) });
                foreach (var s in trip.TripSettings)
                    record.Events.AddRange(Crossings(trip.SerialNumber, trip.AccountId, s.ChannelName, s.DataType, s.Min, s.Max,
                        record.Data.Where(x => x.Channel == s.ChannelName).Select(x => (x.Timestamp, x.Data))));
                state.Trips.Add(record);
            }
            return state;
        }

        public List<UserPreferenceVm> NewPreferences(long userId) =>
            PreferenceTemplate.Select(p => new UserPreferenceVm
            {
                Id = p.Id, UserId = userId, DataTypeName = p.DataTypeName, UnitName = p.UnitName, UnitLabel = p.UnitLabel, UoMId = p.UoMId, Resolution = p.Resolution
            }).ToList();

        #region Readings
        private static readonly DateTime Epoch = new DateTime(2020, 1, 1);

        public static DateTime Align(DateTime time, int minutes)
        {
            var step = TimeSpan.FromMinutes(Math.Max(1, minutes)).Ticks;
            return new DateTime(time.Ticks - (time.Ticks - Epoch.Ticks) % step, time.Kind);
        }

        private static ulong Hash(string text)
        {
            ulong h = 14695981039346656037;
            foreach (var c in text)
            {
                h ^= c;
                h *= 1099511628211;
            }
            return h;
        }

        public static long AlarmId(string serial, string channel, DateTime time) =>
            (long)(Hash(serial + "|" + channel + "|" + time.Ticks) & 0x3FFFFFFFFFFFFFFF);

        /// <summary>The synthetic reading of a channel at a time: a daily wave, noise and periodic excursions.</summary>
        public static double Reading(string serial, ChannelProfile p, DateTime time)
        {
            var hours = (time - Epoch).TotalHours;
            var noise = (Hash(serial + p.Channel + time.Ticks) % 2001 / 1000.0 - 1.0) * p.Noise;
            var value = p.Base + p.Amplitude * Math.Sin(2 * Math.PI * ((hours % 24) - 9) / 24) + noise;
            if (p.ExcursionEveryHours > 0 && (long)Math.Floor(hours) % p.ExcursionEveryHours < p.ExcursionHours)
                value += p.Excursion;
            return Math.Round(value, 1);
        }

        public ChannelProfile Profile(DeviceRecord device, DeviceSettingVm setting) =>
            device.Profiles.FirstOrDefault(p => p.Channel == setting.ChannelName)
            ?? new ChannelProfile
            {
                Channel = setting.ChannelName,
                Base = (setting.Min + setting.Max) / 2,
                Amplitude = (setting.Max - setting.Min) / 6,
                Noise = (setting.Max - setting.Min) / 40
            };

        /// <summary>Readings of one channel between two times, one every step minutes (at least the logging interval).</summary>
        public List<(DateTime Time, double Value)> Readings(DeviceRecord device, DeviceSettingVm setting, DateTime from, DateTime to, int stepMinutes)
        {
            var interval = Math.Max(1, device.Device.LoggingInterval ?? 15);
            stepMinutes = Math.Max(interval, stepMinutes / interval * interval);
            if (from < device.ReadingsFrom) from = device.ReadingsFrom;
            var to2 = new[] { to, DateTime.Now, device.ReadingsTo }.Min();
            var profile = Profile(device, setting);
            var list = new List<(DateTime, double)>();
            for (var time = Align(from, stepMinutes) < from ? Align(from, stepMinutes).AddMinutes(stepMinutes) : Align(from, stepMinutes); time <= to2; time = time.AddMinutes(stepMinutes))
                list.Add((time, Reading(device.Device.SerialNumber, profile, time)));
            return list;
        }

        public (DateTime Time, double Value)? Latest(DeviceRecord device, DeviceSettingVm setting)
        {
            if (device.Device.IsActive == false) return null;
            var time = Align(DateTime.Now < device.ReadingsTo ? DateTime.Now : device.ReadingsTo, device.Device.LoggingInterval ?? 15);
            if (time < device.ReadingsFrom) return null;
            return (time, Reading(device.Device.SerialNumber, Profile(device, setting), time));
        }

        /// <summary>Events where a series enters or leaves its limits.</summary>
        public static List<DeviceAlarmVm> Crossings(string serial, long accountId, string channel, string dataType, double min, double max,
            IEnumerable<(DateTime Time, double Value)> series)
        {
            var events = new List<DeviceAlarmVm>();
            var state = AlarmState.Normal;
            foreach (var (time, value) in series)
            {
                var now = value > max ? AlarmState.ReadingHigh : value < min ? AlarmState.ReadingLow : AlarmState.Normal;
                if (now == state) continue;
                var type = now == AlarmState.Normal ? AlarmState.ReadingCorrect : now;
                events.Add(new DeviceAlarmVm
                {
                    Id = AlarmId(serial, channel, time),
                    AccountId = accountId,
                    SerialNumber = serial,
                    Channel = channel,
                    EventType = (int)type,
                    Timestamp = time,
                    AlarmData = value.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture),
                    DataType = dataType,
                    UiType = UiType.BridaRa
                });
                state = now;
            }
            return events;
        }

        /// <summary>A device's alarms since a time, newest first, from its readings (hourly, then each logging interval for the last day) and its current limits.</summary>
        public List<DeviceAlarmVm> Alarms(DeviceRecord device, DateTime from, string channel = null)
        {
            var result = new List<DeviceAlarmVm>();
            foreach (var setting in device.Settings.Where(s => channel == null || s.ChannelName == channel))
            {
                var dayAgo = DateTime.Now.AddDays(-1);
                var series = Readings(device, setting, from, dayAgo, 60)
                    .Concat(Readings(device, setting, from > dayAgo ? from : dayAgo, DateTime.Now, 0));
                result.AddRange(Crossings(device.Device.SerialNumber, device.Device.AccountId, setting.ChannelName, setting.DataType, setting.Min, setting.Max, series)
                    .Where(a => a.Timestamp >= from));
            }
            foreach (var alarm in result)
                if (AlarmEdits.TryGetValue(alarm.Id, out var edit))
                {
                    alarm.Comments = edit.Comments;
                    alarm.CommentThread = edit.CommentThread;
                }
            return result.OrderByDescending(a => a.Timestamp).ToList();
        }

        public static AlarmState ChannelState(DeviceSettingVm setting, double value) =>
            value > setting.Max ? AlarmState.Hi1 : value < setting.Min ? AlarmState.Lo1 : AlarmState.Normal;

        /// <summary>Mean kinetic temperature (activation energy 83.144 kJ/mol) of Celsius readings.</summary>
        public static double Mkt(IEnumerable<double> celsius)
        {
            var list = celsius.ToList();
            if (list.Count == 0) return double.NaN;
            var mean = list.Average(c => Math.Exp(-10000.0 / (c + 273.15)));
            return 10000.0 / -Math.Log(mean) - 273.15;
        }
        #endregion
    }
}
