/*
 * Checks the Common.Xamarin view models that the app's jobs depend on. It covers unit conversion
 * of a setting's limits, a user preference's unit ids, how an alarm reads its channel's setting,
 * and how a device's logging interval maps between minutes and the enum. Each nested class builds
 * a plain record, turns it into a view model with ToViewModel and asserts on the result, with no
 * state shared between tests.
 */
using System.Collections.Generic;
using Common.Xamarin.Device;
using Common.Xamarin.Device.Alarm;
using Common.Xamarin.Device.Setting;
using Common.Xamarin.User.Preferences;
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

                // Converting to F twice leaves the values where one conversion put them. -20 C
                // becomes -4 F. 37.8 C gives 100.04, which the test expects as 100, so the result
                // is rounded. Converting -4 again would give 24.8.
                setting.ConvertUnits("F");
                setting.ConvertUnits("F");
                Assert.Equal((-4d, 100d, "F"), (setting.Min, setting.Max, setting.UnitLabel));

                // Back in C, 100 gives 37.777…, which is expected as 37.8. The round trip lands on
                // the original limits only through rounding to one decimal.
                setting.ConvertUnits("C");
                Assert.Equal((-20d, 37.8, "C"), (setting.Min, setting.Max, setting.UnitLabel));
            }

            [Fact]
            public void ConvertUnits_OnlyRelabelsOtherUnits()
            {
                var setting = new DeviceSettingVm { DataType = "Humidity", Min = 10, Max = 90 }.ToViewModel();

                // Humidity has no conversion: the limits stay 10 and 90, and only the label is
                // set, starting from no label at all.
                setting.ConvertUnits("%");

                Assert.Equal((10d, 90d, "%"), (setting.Min, setting.Max, setting.UnitLabel));
            }

            [Fact]
            public void UserPreference_UpdateUom_FollowsTheUnitTable()
            {
                // Starting from id 6, Fahrenheit is expected to set id 7 and label F, and inches
                // of mercury id 12 and label inHg. Each is read back through the matching enum
                // getter.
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
            public void EventData_ComesFromTheChannelsSetting()
            {
                var alarm = new DeviceAlarmVm { Channel = "sensor2", AlarmData = "31.5", UnitLabel = "C" }.ToViewModel();
                // sensor2's setting has Channel 1, and the expected channel number is "2", one
                // more than that. Its limits of 2 to 8, not sensor1's 0 to 100, are the ones that
                // 31.5 is judged against.
                alarm.DeviceSettings = new List<DeviceSettingVm>
                {
                    new DeviceSettingVm { Channel = 0, ChannelName = "sensor1", Min = 0, Max = 100 },
                    new DeviceSettingVm { Channel = 1, ChannelName = "sensor2", Min = 2, Max = 8 }
                };

                // EventData joins the alarm's reading and its unit label with no space between
                // them.
                Assert.Equal(("2", "31.5C"), (alarm.ChannelNumber, alarm.EventData));
                Assert.Equal(Xamarin.Forms.Color.FromHex("#FF6F42"), alarm.Color);
            }
        }

        public class Devices
        {
            [Theory]
            [InlineData(5, LoggingInterval.FiveMinutes)]
            [InlineData(null, LoggingInterval.OneMinute)]
            public void LoggingInterval_IsMinutes(int? minutes, LoggingInterval expected)
            {
                // A null interval is expected to read as OneMinute, and ToNetModel to send the
                // enum's integer value, so the null does not survive the round trip.
                var device = new DeviceVm { SerialNumber = "123456789", LoggingInterval = minutes }.ToViewModel();

                Assert.Equal(expected, device.LoggingInterval);
                Assert.Equal((int)expected, device.ToNetModel().LoggingInterval);
            }
        }
    }
}
