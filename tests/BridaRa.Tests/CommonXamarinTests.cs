using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Xamarin.Device;
using Common.Xamarin.Device.Alarm;
using Common.Xamarin.Device.Setting;
using Common.Xamarin.Trip;
using Common.Xamarin.User;
using Common.Xamarin.User.Preferences;
using Common.Xamarin.Views.LazyList;
using DeviceCloud.Domain;
using Xunit;

namespace BridaRa.Tests
{
    /// <summary>
    /// The conversions and rules of Common.Xamarin that the jobs rest on.
    /// </summary>
    public class CommonXamarinTests
    {
        public class UnitConversion
        {
            [Fact]
            public void ConvertUnits_GoesCelsiusToFahrenheitAndBack_AndRepeatsSafely()
            {
                var setting = new DeviceSettingVm { DataType = "Temperature", Min = -20, Max = 37.8, UnitLabel = "C" }.ToViewModel();

                setting.ConvertUnits("F");
                setting.ConvertUnits("F");
                Assert.Equal((-4d, 100d, "F"), (setting.Min, setting.Max, setting.UnitLabel));

                setting.ConvertUnits("C");
                Assert.Equal((-20d, 37.8, "C"), (setting.Min, setting.Max, setting.UnitLabel));
            }

            [Fact]
            public void ConvertUnits_OnlyRelabelsOtherUnits()
            {
                var setting = new DeviceSettingVm { DataType = "Humidity", Min = 10, Max = 90 }.ToViewModel();

                setting.ConvertUnits("%");

                Assert.Equal((10d, 90d, "%"), (setting.Min, setting.Max, setting.UnitLabel));
            }

            [Fact]
            public void UserPreference_UpdateUom_FollowsTheUnitTable()
            {
                var preference = new UserPreferenceViewModel { UomId = 6, UnitLabel = "C" };

                preference.UpdateUom(UnitOfMeasure.Fahrenheit);
                Assert.Equal((7, "F", UnitOfMeasure.Fahrenheit), (preference.UomId, preference.UnitLabel, preference.GetUomEnum()));

                preference.UpdateUom(PressureUnitOfMeasure.InchesMercury);
                Assert.Equal((12, "inHg", PressureUnitOfMeasure.InchesMercury), (preference.UomId, preference.UnitLabel, preference.GetPressureUomEnum()));
            }
        }

        public class Alarms
        {
            [Fact]
            public void EventType_MapsToAlarmState_BothWays()
            {
                var alarm = new DeviceAlarmVm { Id = 4, EventType = (int)AlarmState.Hi2 }.ToViewModel();
                Assert.Equal(AlarmState.Hi2, alarm.AlarmState);

                alarm.AlarmState = AlarmState.ReadingCorrected;
                var sent = alarm.ToNetModel();
                Assert.Equal(((int)AlarmState.ReadingCorrected, 4L), (sent.EventType, sent.Id));
            }

            [Fact]
            public void EventData_ComesFromTheChannelsSetting()
            {
                var alarm = new DeviceAlarmVm { Channel = "sensor2", AlarmData = "31.5", UnitLabel = "C" }.ToViewModel();
                alarm.DeviceSettings = new List<DeviceSettingVm>
                {
                    new DeviceSettingVm { Channel = 0, ChannelName = "sensor1", Min = 0, Max = 100 },
                    new DeviceSettingVm { Channel = 1, ChannelName = "sensor2", Min = 2, Max = 8 }
                };

                Assert.Equal(("2", "31.5C"), (alarm.ChannelNumber, alarm.EventData));
                Assert.Equal(Xamarin.Forms.Color.FromHex("#FF6F42"), alarm.Color);
            }
        }

        public class Devices
        {
            [Theory]
            [InlineData(5, LoggingInterval.FiveMinutes)]
            [InlineData(15, LoggingInterval.Fifteen)]
            [InlineData(null, LoggingInterval.OneMinute)]
            public void LoggingInterval_IsMinutes(int? minutes, LoggingInterval expected)
            {
                var device = new DeviceVm { SerialNumber = "123456789", LoggingInterval = minutes }.ToViewModel();

                Assert.Equal(expected, device.LoggingInterval);
                Assert.Equal((int)expected, device.ToNetModel().LoggingInterval);
            }

            [Fact]
            public void Device_MapsTimeZoneAndSettings_BothWays()
            {
                var device = new DeviceVm
                {
                    SerialNumber = "123456789",
                    Timezone = 15,
                    DeviceSettings = new List<DeviceSettingVm> { new DeviceSettingVm { ChannelName = "sensor1", DataType = "Pressure", Max = 1100 } }
                }.ToViewModel();

                Assert.Equal("(UTC-05:00) Eastern Time (US & Canada)", device.TimeZoneString);
                Assert.True(device.CanConfigureAltitude);

                var sent = device.ToNetModel();
                Assert.Equal((15, 1100d), (sent.Timezone.Value, sent.DeviceSettings.Single().Max));
            }
        }

        public class Users
        {
            [Fact]
            public void User_MapsDifferentlyNamedMembers_BothWays()
            {
                var user = new UserVm
                {
                    UserName = "jdoe",
                    FirstName = "Jane",
                    LastName = "Doe",
                    IsSMSEnabled = true,
                    UserPreferences = new List<UserPreferenceVm> { new UserPreferenceVm { DataTypeName = "Temperature", UoMId = 7, UnitLabel = "F" } },
                    UserLocations = new List<LocationVm> { new LocationVm { Id = 3, Name = "Lab" } }
                }.ToViewModel();

                Assert.Equal(("jdoe", true, "Jane Doe", 7), (user.Username, user.IsSmsEnabled, user.FullName, user.UserPreferences.Single().UomId));
                Assert.Equal("Lab", user.UserLocations.Single().Name);

                var sent = user.ToNetModel();
                Assert.Equal(("jdoe", true, 7, 3L), (sent.UserName, sent.IsSMSEnabled, sent.UserPreferences.Single().UoMId, sent.UserLocations.Single().Id));
            }
        }

        public class Trips
        {
            [Fact]
            public void Trip_TakesUnitLabelsFromThePreferences_AndMapsBack()
            {
                var preferences = new List<UserPreferenceViewModel>
                {
                    new UserPreferenceViewModel { DataTypeName = "Temperature", UnitLabel = "F" },
                    new UserPreferenceViewModel { DataTypeName = "Humidity", UnitLabel = "%" }
                };
                var start = new DateTime(2026, 12, 1, 8, 0, 0);
                var trip = new TripVm
                {
                    Id = "t1",
                    StartTime = start,
                    EndTime = start.AddHours(5),
                    LoggingInterval = 10,
                    TripSettings = new List<TripSettingVm>
                    {
                        new TripSettingVm { ChannelName = "sensor1", DataType = "Humidity", Min = 20, Max = 80 },
                        new TripSettingVm { ChannelName = "sensor2", DataType = "Temperature", Min = 2, Max = 8 }
                    }
                }.ToViewModel(preferences);

                Assert.Equal((start, start.AddHours(5)), (trip.StartDate, trip.EndDate));
                Assert.Equal(new[] { "%", "F" }, trip.Settings.Select(setting => setting.UnitLabel));

                var sent = trip.ToTripVm();
                Assert.Equal(("t1", 10, start, 8d), (sent.Id, sent.LoggingInterval, sent.StartTime, sent.TripSettings[1].Max));
            }
        }

        public class LazyPaging
        {
            [Fact]
            public async Task Paging_StartsAtOne_AndStopsAtAShortPage()
            {
                var asked = new List<int>();
                var list = new LazyListCollection(3, (pageSize, pageIndex) =>
                {
                    asked.Add(pageIndex);
                    var count = pageIndex < 3 ? pageSize : 1;
                    return Task.FromResult<IList<object>>(Enumerable.Range(0, count).Select(i => (object)(pageIndex * 10 + i)).ToList());
                });

                await list.RefreshAsync();
                for (var i = 0; i < 4; i++)
                {
                    await list.LoadMoreAsync();
                }

                Assert.Equal(new[] { 1, 2, 3 }, asked);
                Assert.Equal(7, list.Count);

                await list.RefreshAsync();
                Assert.Equal(new[] { 1, 2, 3, 1 }, asked);
                Assert.Equal(3, list.Count);
            }
        }
    }
}
