// Stand-in for the device cloud's web API (the server IDataAPI, the token route, the password-reset
// route and DataService's raw trip calls talk to), as an ASP.NET Core minimal API over CloudState.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Common.DeviceCloud.APIClient.Models;
using DeviceCloud.Domain;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace DeviceCloudServer
{
    public static class ServerHost
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Starts the cloud on url with a fresh state from seed.json (beside this assembly) and returns
        /// once it listens; stop it with StopAsync/DisposeAsync on the returned application.
        /// </summary>
        public static WebApplication Start(string url = "http://localhost:5000")
        {
            var baseDir = Path.GetDirectoryName(typeof(ServerHost).Assembly.Location);
            var state = CloudState.Load(Path.Combine(baseDir, "seed.json"));
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = baseDir });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton(state);
            var app = builder.Build();
            // DataService posts trips to BaseAddress + "/api/Trips", and a host-only Uri prints with a
            // trailing slash, so "//api/Trips" arrives: collapse repeated slashes before routing.
            app.Use((context, next) =>
            {
                var path = context.Request.Path.Value;
                if (path != null && path.Contains("//"))
                    context.Request.Path = new PathString(Regex.Replace(path, "/{2,}", "/"));
                return next(context);
            });
            app.UseRouting();
            Map(app, state);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        #region Helpers
        private static IResult Error(int status, string description) =>
            Results.Json(new ApiError { ErrorDescription = description }, statusCode: status);

        private static UserRecord Authenticate(CloudState state, HttpContext context)
        {
            var header = context.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : header.Trim();
            if (token.Length == 0 || !state.Tokens.TryGetValue(token, out var userId)) return null;
            var user = state.Users.FirstOrDefault(u => u.User.Id == userId);
            return user == null || user.User.IsDeactivated ? null : user;
        }

        /// <summary>Runs a handler for the signed-in user under the state lock; 401 without a valid token.</summary>
        private static IResult Guard(CloudState state, HttpContext context, Func<UserRecord, IResult> handler, bool adminOnly = false)
        {
            lock (state.Lock)
            {
                var user = Authenticate(state, context);
                if (user == null) return Error(401, "Authorization has been denied for this request.");
                if (adminOnly && !user.User.IsAdmin) return Error(403, "Only an administrator may do this.");
                return handler(user);
            }
        }

        private static List<T> Page<T>(IEnumerable<T> items, int pageSize, int pageIndex) =>
            pageSize <= 0 ? items.ToList() : items.Skip((Math.Max(pageIndex, 1) - 1) * pageSize).Take(pageSize).ToList();

        private static T Clone<T>(T value) =>
            JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, CloudState.Json), CloudState.Json);

        private static UserPreferenceVm Preference(UserRecord user, string dataType) =>
            user.User.UserPreferences?.FirstOrDefault(p => p.DataTypeName == dataType);

        private static bool Fahrenheit(UserRecord user, string dataType) =>
            dataType == "Temperature" && Preference(user, dataType)?.UnitName == "Fahrenheit";

        /// <summary>A stored (Celsius) value in the user's unit.</summary>
        private static double Out(UserRecord user, string dataType, double value) =>
            Fahrenheit(user, dataType) ? Math.Round(value * 9 / 5 + 32, 1) : value;

        /// <summary>A value back to the stored unit: in the unit unitLabel names ("F"/"C") when given, else in the user's unit.</summary>
        private static double In(UserRecord user, string dataType, double value, string unitLabel = null) =>
            dataType == "Temperature" && (unitLabel == "F" || (unitLabel != "C" && Fahrenheit(user, dataType))) ? Math.Round((value - 32) * 5 / 9, 2) : value;

        private static string Label(UserRecord user, string dataType) => Preference(user, dataType)?.UnitLabel ?? "";

        private static string F(double value) => double.IsNaN(value) ? "--" : value.ToString("0.0", Inv);

        private static string Duration(TimeSpan span) => span.ToString("c", Inv);

        private static bool InAccount(UserRecord user, long accountId) => user.User.AccountId == accountId;

        private static IEnumerable<DeviceRecord> AccountDevices(CloudState state, UserRecord user) =>
            state.Devices.Where(d => InAccount(user, d.Device.AccountId));

        private static IEnumerable<DeviceRecord> UserLocationDevices(CloudState state, UserRecord user) =>
            AccountDevices(state, user).Where(d => d.Device.LocationId.HasValue && user.LocationIds.Contains(d.Device.LocationId.Value));

        /// <summary>Devices a user may see: all of the account for admins, those in the user's locations otherwise.</summary>
        private static IEnumerable<DeviceRecord> VisibleDevices(CloudState state, UserRecord user) =>
            user.User.IsAdmin ? AccountDevices(state, user) : UserLocationDevices(state, user);

        private static DeviceRecord FindDevice(CloudState state, UserRecord user, string serialNumber) =>
            AccountDevices(state, user).FirstOrDefault(d => d.Device.SerialNumber == serialNumber?.Trim());

        private static IEnumerable<LocationVm> AccountLocations(CloudState state, UserRecord user) =>
            state.Locations.Where(l => InAccount(user, l.AccountId) && l.IsActive != false);

        private static DeviceSettingVm SettingView(UserRecord user, DeviceSettingVm setting)
        {
            var view = Clone(setting);
            view.Min = Out(user, setting.DataType, setting.Min);
            view.Max = Out(user, setting.DataType, setting.Max);
            view.UnitLabel = Label(user, setting.DataType);
            return view;
        }

        private static DeviceSummaryVm SummaryView(CloudState state, UserRecord user, DeviceRecord record)
        {
            var device = record.Device;
            var channels = new List<ChannelStateVm>();
            var lastTime = DateTime.MinValue;
            foreach (var setting in record.Settings.OrderBy(s => s.Channel))
            {
                var latest = state.Latest(record, setting);
                channels.Add(new ChannelStateVm
                {
                    Name = setting.ChannelName,
                    Reading = latest.HasValue ? F(Out(user, setting.DataType, latest.Value.Value)) : "--",
                    Timestamp = latest?.Time ?? DateTime.MinValue,
                    AlarmState = latest.HasValue ? CloudState.ChannelState(setting, latest.Value.Value) : AlarmState.Unknown,
                    DataType = setting.DataType,
                    UnitLabel = Label(user, setting.DataType)
                });
                if (latest.HasValue && latest.Value.Time > lastTime) lastTime = latest.Value.Time;
            }
            var worst = channels.Any(c => c.AlarmState == AlarmState.Hi1) ? AlarmState.Hi1
                : channels.Any(c => c.AlarmState == AlarmState.Lo1) ? AlarmState.Lo1
                : channels.Any(c => c.AlarmState == AlarmState.Normal) ? AlarmState.Normal : AlarmState.Unknown;
            return new DeviceSummaryVm
            {
                Id = device.Id,
                DeviceName = device.Name,
                LocationId = device.LocationId ?? 0,
                LocationName = state.Locations.FirstOrDefault(l => l.Id == device.LocationId)?.Name,
                SerialNumber = device.SerialNumber,
                FahrenheitOrCelsius = Fahrenheit(user, "Temperature") ? "F" : "C",
                Channels = channels,
                WifiStrength = device.Wifi,
                Battery = device.Battery,
                DeviceAlarmState = worst,
                LastTimestamp = lastTime
            };
        }

        private static DeviceVm DeviceView(CloudState state, UserRecord user, DeviceRecord record)
        {
            var view = Clone(record.Device);
            view.DeviceSettings = record.Settings.OrderBy(s => s.Channel).Select(s => SettingView(user, s)).ToList();
            view.DeviceModel = state.Models.FirstOrDefault(m => m.Id == record.Device.DeviceModelId);
            view.DeviceSummary = SummaryView(state, user, record);
            view.LocationName = view.DeviceSummary.LocationName;
            if (view.DeviceSummary.LastTimestamp > DateTime.MinValue) view.LastUpdated = view.DeviceSummary.LastTimestamp;
            view.Latest = string.Join(", ", view.DeviceSummary.Channels.Select(c => c.Reading + c.UnitLabel));
            view.HasLostConnectivity = record.Device.IsActive != false
                && DateTime.Now - view.DeviceSummary.LastTimestamp > TimeSpan.FromMinutes(3 * (record.Device.LoggingInterval ?? 15));
            return view;
        }

        private static LocationVm LocationView(CloudState state, UserRecord user, LocationVm location, bool details)
        {
            var view = Clone(location);
            view.ChildLocations = AccountLocations(state, user).Where(l => l.ParentLocationId == location.Id)
                .Select(l => Clone(l)).ToList();
            view.Devices = details
                ? AccountDevices(state, user).Where(d => d.Device.LocationId == location.Id && d.Device.IsActive != false).Select(d => Clone(d.Device)).ToList()
                : null;
            view.LocationUsers = state.Users.Where(u => InAccount(u, location.AccountId) && !u.User.IsDeactivated && u.LocationIds.Contains(location.Id))
                .Select(u => UserView(state, u, false)).ToList();
            return view;
        }

        private static UserVm UserView(CloudState state, UserRecord record, bool details)
        {
            var view = Clone(record.User);
            view.Password = null;
            view.ConfirmPassword = null;
            view.PasswordHash = null;
            view.UserRoles = new List<string> { record.User.IsAdmin ? "Admin" : "User" };
            view.Account = details ? state.Accounts.FirstOrDefault(a => a.Id == record.User.AccountId) : null;
            view.UserLocations = details
                ? state.Locations.Where(l => record.LocationIds.Contains(l.Id) && l.IsActive != false).Select(l => Clone(l)).ToList()
                : null;
            return view;
        }

        private static List<DeviceDataVm> DataView(UserRecord user, DeviceRecord record, DeviceSettingVm setting, IEnumerable<(DateTime Time, double Value)> readings) =>
            readings.Select(r => new DeviceDataVm
            {
                AccountId = record.Device.AccountId,
                SerialNumber = record.Device.SerialNumber,
                Channel = setting.ChannelName,
                Timestamp = r.Time,
                Data = Out(user, setting.DataType, r.Value)
            }).ToList();

        private static IResult Series(CloudState state, HttpContext context, string serialNumber, string channel, TimeSpan span, int stepMinutes) =>
            Guard(state, context, user =>
            {
                var record = FindDevice(state, user, serialNumber);
                if (record == null) return Error(404, "No device with that serial number.");
                var setting = record.Settings.FirstOrDefault(s => s.ChannelName == channel);
                if (setting == null) return Error(400, "The device has no channel " + channel + ".");
                var now = DateTime.Now;
                return Results.Json(DataView(user, record, setting, state.Readings(record, setting, now - span, now, stepMinutes)), CloudState.Json);
            });

        private static IResult AlarmWindow(CloudState state, HttpContext context, string serialNumber, string channel, TimeSpan span) =>
            Guard(state, context, user =>
            {
                var record = FindDevice(state, user, serialNumber);
                if (record == null) return Error(404, "No device with that serial number.");
                return Results.Json(AlarmsView(user, state.Alarms(record, DateTime.Now - span, string.IsNullOrEmpty(channel) ? null : channel)), CloudState.Json);
            });

        private static List<DeviceAlarmVm> AlarmsView(UserRecord user, IEnumerable<DeviceAlarmVm> alarms) =>
            alarms.Select(a =>
            {
                var view = Clone(a);
                if (double.TryParse(a.AlarmData, NumberStyles.Float, Inv, out var value))
                    view.AlarmData = F(Out(user, a.DataType, value));
                view.UnitLabel = Label(user, a.DataType);
                return view;
            }).ToList();

        /// <summary>The trip with its limits in the user's units; its events URL names the user, whose units the events come in.</summary>
        private static TripVm TripView(HttpContext context, UserRecord user, TripRecord record)
        {
            var view = Clone(record.Trip);
            foreach (var s in view.TripSettings ?? new List<TripSettingVm>())
            {
                s.Min = Out(user, s.DataType, s.Min);
                s.Max = Out(user, s.DataType, s.Max);
            }
            view.TripUploadEventsUrl = $"{context.Request.Scheme}://{context.Request.Host}/api/Trips/{record.Trip.Id}/Events?userId={user.User.Id}";
            return view;
        }

        private static IEnumerable<TripRecord> VisibleTrips(CloudState state, UserRecord user) =>
            state.Trips.Where(t => InAccount(user, t.Trip.AccountId) && !t.Trip.IsDeleted
                && (user.User.IsAdmin || user.LocationIds.Contains(t.Trip.LocationId)
                    || state.Locations.Any(l => l.Id == t.Trip.LocationId && l.IsTransportLocation)));

        /// <summary>The factory entry of a serial number and device key not registered yet; else the error to answer.</summary>
        private static IResult Unregistered(CloudState state, string serialNumber, string deviceKey, out FactoryEntry entry)
        {
            entry = state.Factory.FirstOrDefault(f => f.SerialNumber == serialNumber?.Trim() && f.DeviceKey == deviceKey?.Trim());
            if (entry == null) return Error(400, "The serial number or device key is not valid.");
            var serial = entry.SerialNumber;
            return state.Devices.Any(d => d.Device.SerialNumber == serial) ? Error(400, "This device is already registered.") : null;
        }
        #endregion

        private static void Map(WebApplication app, CloudState state)
        {
            #region Account
            app.MapPost("/token", async (HttpContext context) =>
            {
                var form = await context.Request.ReadFormAsync();
                lock (state.Lock)
                {
                    // The login page asks for an e-mail; a user name signs in as well.
                    var name = form["username"].ToString().Trim();
                    var user = state.Users.FirstOrDefault(u => !u.User.IsDeactivated && (string.Equals(u.User.UserName, name, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(u.User.Email, name, StringComparison.OrdinalIgnoreCase)));
                    if (form["grant_type"] != "password" || user == null || user.User.IsDeactivated || user.Password != form["password"].ToString())
                        return Results.Json(new { error = "invalid_grant", errorDescription = "The user name or password is incorrect." }, statusCode: 400);
                    var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray());
                    state.Tokens[token] = user.User.Id;
                    // expires_in is reported as in an OAuth 2 password grant, but nothing here
                    // ends the token when it elapses; a token stays valid until its user is
                    // deactivated.
                    return Results.Json(new Dictionary<string, object>
                    {
                        ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 86399, ["userName"] = user.User.UserName
                    });
                }
            });

            app.MapPost("/api/Account/ForgotPassword", ([FromBody] PasswordResetVm reset) =>
            {
                lock (state.Lock)
                {
                    var user = state.Users.FirstOrDefault(u => !u.User.IsDeactivated && string.Equals(u.User.Email, reset.Email?.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (user == null) return Error(400, "No user has that e-mail address.");
                    reset.Id = state.NextId();
                    reset.Code = Guid.NewGuid().ToString("N").Substring(0, 8);
                    reset.CreatedAt = DateTime.Now;
                    state.PasswordResets.Add(reset);
                    // No mail is sent here: the reset code is only written to the console.
                    Console.WriteLine($"[cloud] password reset mail to {user.User.Email} (code {reset.Code})");
                    return Results.Ok();
                }
            });
            #endregion

            #region Devices
            app.MapGet("/api/DeviceModels", (HttpContext c) => Guard(state, c, user => Results.Json(state.Models, CloudState.Json)));

            app.MapGet("/api/Devices", (HttpContext c, int pageSize = 0, int pageIndex = 1, bool isActive = true) => Guard(state, c, user =>
                Results.Json(Page(VisibleDevices(state, user).Where(d => (d.Device.IsActive ?? true) == isActive).OrderBy(d => d.Device.Name),
                    pageSize, pageIndex).Select(d => DeviceView(state, user, d)).ToList(), CloudState.Json)));

            app.MapGet("/api/Devices/InUserLocations", (HttpContext c, int pageSize = 0, int pageIndex = 1, bool isActive = true) => Guard(state, c, user =>
                Results.Json(Page(UserLocationDevices(state, user).Where(d => (d.Device.IsActive ?? true) == isActive).OrderBy(d => d.Device.Name),
                    pageSize, pageIndex).Select(d => DeviceView(state, user, d)).ToList(), CloudState.Json)));

            app.MapGet("/api/Locations/{locationId:long}/Devices", (HttpContext c, long locationId, int pageSize = 0, int pageIndex = 1) => Guard(state, c, user =>
                Results.Json(Page(VisibleDevices(state, user).Where(d => d.Device.LocationId == locationId && d.Device.IsActive != false).OrderBy(d => d.Device.Name),
                    pageSize, pageIndex).Select(d => DeviceView(state, user, d)).ToList(), CloudState.Json)));

            app.MapGet("/api/Devices/ForLocations", (HttpContext c) => Guard(state, c, user =>
                Results.Json(UserLocationDevices(state, user).Where(d => d.Device.IsActive != false).OrderBy(d => d.Device.Name)
                    .Select(d => DeviceView(state, user, d)).ToList(), CloudState.Json)));

            app.MapGet("/api/Devices/{serialNumber}", (HttpContext c, string serialNumber) => Guard(state, c, user =>
            {
                var record = FindDevice(state, user, serialNumber);
                return record == null ? Error(404, "No device with that serial number.") : Results.Json(DeviceView(state, user, record), CloudState.Json);
            }));

            app.MapPost("/api/Devices/Verify", (HttpContext c, [FromBody] AddDeviceWizardViewModel device) => Guard(state, c, user =>
            {
                var problem = Unregistered(state, device.SerialNumber, device.DeviceKey, out var entry);
                if (problem != null) return problem;
                var model = state.Models.First(m => m.Id == entry.DeviceModelId);
                return Results.Json(new VerifyDeviceVm { Model = Newtonsoft.Json.JsonConvert.SerializeObject(model) });
            }));

            app.MapPost("/api/Devices", (HttpContext c, [FromBody] DeviceVm device) => Guard(state, c, user =>
            {
                var problem = Unregistered(state, device.SerialNumber, device.DeviceKey, out var entry);
                if (problem != null) return problem;
                if (string.IsNullOrWhiteSpace(device.Name)) return Error(400, "A device needs a name.");
                if (device.LocationId.HasValue && !AccountLocations(state, user).Any(l => l.Id == device.LocationId)) return Error(400, "Unknown location.");
                var model = state.Models.First(m => m.Id == entry.DeviceModelId);
                var stored = Clone(device);
                stored.Id = state.NextId();
                stored.AccountId = user.User.AccountId;
                stored.SerialNumber = entry.SerialNumber;
                stored.DeviceModelId = model.Id;
                stored.IsActive = true;
                // Battery and Wi-Fi get fixed figures here instead of values reported by the
                // device.
                stored.Battery = 100;
                stored.Wifi = 75;
                stored.LoggingInterval = device.LoggingInterval > 0 ? device.LoggingInterval : 15;
                stored.PredecessorDate = string.IsNullOrEmpty(device.PredecessorSerialNumber) ? default : DateTime.Now;
                stored.CreatedAt = DateTime.Now;
                stored.CreatedBy = user.User.UserName;
                stored.DeviceSettings = null; stored.DeviceSummary = null; stored.DeviceDetail = null; stored.DeviceModel = null;
                var record = new DeviceRecord { Device = stored, ReadingsFrom = CloudState.Align(DateTime.Now, stored.LoggingInterval.Value) };
                for (var i = 0; i < model.ChannelSpecifications.Count; i++)
                {
                    var spec = model.ChannelSpecifications[i];
                    var sent = device.DeviceSettings?.FirstOrDefault(s => s.ChannelName == spec.ChannelName);
                    record.Settings.Add(new DeviceSettingVm
                    {
                        Id = state.NextId(), SerialNumber = stored.SerialNumber, AccountId = stored.AccountId, Channel = i,
                        ChannelName = spec.ChannelName, DataType = spec.DataType, Alias = sent?.Alias,
                        Min = sent != null ? In(user, spec.DataType, sent.Min, sent.UnitLabel) : spec.Min,
                        Max = sent != null ? In(user, spec.DataType, sent.Max, sent.UnitLabel) : spec.Max
                    });
                }
                state.Devices.Add(record);
                return Results.Json(DeviceView(state, user, record), CloudState.Json);
            }, adminOnly: true));

            app.MapPut("/api/Devices", (HttpContext c, [FromBody] DeviceVm device) => Guard(state, c, user =>
            {
                var record = FindDevice(state, user, device.SerialNumber);
                if (record == null) return Error(404, "No device with that serial number.");
                if (string.IsNullOrWhiteSpace(device.Name)) return Error(400, "A device needs a name.");
                if (device.LocationId.HasValue && !AccountLocations(state, user).Any(l => l.Id == device.LocationId)) return Error(400, "Unknown location.");
                var model = state.Models.FirstOrDefault(m => m.Id == record.Device.DeviceModelId);
                foreach (var sent in device.DeviceSettings ?? new List<DeviceSettingVm>())
                {
                    var setting = record.Settings.FirstOrDefault(s => s.ChannelName == sent.ChannelName) ?? record.Settings.FirstOrDefault(s => s.Channel == sent.Channel);
                    if (setting == null) continue;
                    var min = In(user, setting.DataType, sent.Min, sent.UnitLabel);
                    var max = In(user, setting.DataType, sent.Max, sent.UnitLabel);
                    var spec = model?.ChannelSpecifications.FirstOrDefault(s => s.ChannelName == setting.ChannelName);
                    if (min >= max) return Error(400, $"{setting.ChannelName}: the minimum must be below the maximum.");
                    if (spec != null && (min < spec.Min || max > spec.Max)) return Error(400, $"{setting.ChannelName}: limits must lie within {spec.Min} and {spec.Max}.");
                    setting.Min = min;
                    setting.Max = max;
                    setting.Alias = sent.Alias;
                    setting.SentToDevice = false;
                    setting.ModifiedAt = DateTime.Now;
                    setting.ModifiedBy = user.User.UserName;
                }
                var d = record.Device;
                d.Name = device.Name;
                d.Description = device.Description;
                d.LocationId = device.LocationId;
                d.Timezone = device.Timezone;
                if (device.LoggingInterval > 0) d.LoggingInterval = device.LoggingInterval;
                d.Altitude = device.Altitude;
                if (device.PredecessorSerialNumber != d.PredecessorSerialNumber)
                {
                    d.PredecessorSerialNumber = device.PredecessorSerialNumber;
                    d.PredecessorDate = string.IsNullOrEmpty(device.PredecessorSerialNumber) ? default : DateTime.Now;
                }
                d.ModifiedAt = DateTime.Now;
                d.ModifiedBy = user.User.UserName;
                return Results.Json(DeviceView(state, user, record), CloudState.Json);
            }, adminOnly: true));

            app.MapDelete("/api/Devices/{serialNumber}", (HttpContext c, string serialNumber) => Guard(state, c, user =>
            {
                var record = FindDevice(state, user, serialNumber);
                if (record == null) return Error(404, "No device with that serial number.");
                record.Device.IsActive = false;
                record.Device.ModifiedAt = DateTime.Now;
                return Results.Ok();
            }, adminOnly: true));

            app.MapPut("/api/Devices/{serialNumber}/Reactivate", (HttpContext c, string serialNumber) => Guard(state, c, user =>
            {
                var record = FindDevice(state, user, serialNumber);
                if (record == null) return Error(404, "No device with that serial number.");
                record.Device.IsActive = true;
                record.Device.ModifiedAt = DateTime.Now;
                return Results.Ok();
            }, adminOnly: true));

            app.MapGet("/api/Devices/PredecessorCandidates/{modelId}", (HttpContext c, string modelId) => Guard(state, c, user =>
            {
                // Takes a model id, or a serial number whose model is meant (AddDeviceViewModel passes the serial).
                long? model = long.TryParse(modelId, out var id) && state.Models.Any(m => m.Id == id) ? id
                    : state.Factory.FirstOrDefault(f => f.SerialNumber == modelId)?.DeviceModelId
                      ?? state.Devices.FirstOrDefault(d => d.Device.SerialNumber == modelId)?.Device.DeviceModelId;
                if (model == null) return Error(404, "Unknown device model.");
                return Results.Json(AccountDevices(state, user).Where(d => d.Device.DeviceModelId == model && d.Device.SerialNumber != modelId)
                    .OrderBy(d => d.Device.IsActive == true).ThenBy(d => d.Device.Name)
                    .Select(d => new PredecessorVm { Name = d.Device.Name, SerialNumber = d.Device.SerialNumber }).ToList(), CloudState.Json);
            }));
            #endregion

            #region Device data
            app.MapGet("/api/DeviceData/Latest", (HttpContext c) => Guard(state, c, user =>
                Results.Json(VisibleDevices(state, user).Where(d => d.Device.IsActive != false).Select(d => SummaryView(state, user, d)).ToList(), CloudState.Json)));

            app.MapGet("/api/DeviceData/Latest/{serialNumber}", (HttpContext c, string serialNumber) => Guard(state, c, user =>
            {
                var record = FindDevice(state, user, serialNumber);
                return record == null ? Error(404, "No device with that serial number.") : Results.Json(SummaryView(state, user, record), CloudState.Json);
            }));

            app.MapGet("/api/DeviceData/{serialNumber}/Summary", (HttpContext c, string serialNumber) => Guard(state, c, user =>
            {
                var record = FindDevice(state, user, serialNumber);
                if (record == null) return Error(404, "No device with that serial number.");
                var now = DateTime.Now;
                var result = new List<ChannelDetailVm>();
                foreach (var setting in record.Settings.OrderBy(s => s.Channel))
                {
                    var day = state.Readings(record, setting, now.AddDays(-1), now, 0);
                    var month = state.Readings(record, setting, now.AddDays(-30), now, 60);
                    var latest = state.Latest(record, setting);
                    string Max(List<(DateTime Time, double Value)> r) => r.Count == 0 ? "--" : F(Out(user, setting.DataType, r.Max(x => x.Value)));
                    string Min(List<(DateTime Time, double Value)> r) => r.Count == 0 ? "--" : F(Out(user, setting.DataType, r.Min(x => x.Value)));
                    string Mkt(List<(DateTime Time, double Value)> r) => r.Count == 0 || setting.DataType != "Temperature" ? "--" : F(Out(user, setting.DataType, CloudState.Mkt(r.Select(x => x.Value))));
                    string InAlarm(List<(DateTime Time, double Value)> r, int minutes) => r.Count == 0 ? "--"
                        : Duration(TimeSpan.FromMinutes(r.Count(x => x.Value < setting.Min || x.Value > setting.Max) * (double)minutes));
                    result.Add(new ChannelDetailVm
                    {
                        Name = setting.ChannelName,
                        Current = latest.HasValue ? F(Out(user, setting.DataType, latest.Value.Value)) : "--",
                        Max24Hour = Max(day), Max30Day = Max(month),
                        Min24Hour = Min(day), Min30Day = Min(month),
                        Mkt24Hour = Mkt(day), Mkt30Day = Mkt(month),
                        TimeInAlarm24Hour = InAlarm(day, record.Device.LoggingInterval ?? 15),
                        TimeInAlarm30Day = InAlarm(month, 60),
                        DataType = setting.DataType,
                        UnitLabel = Label(user, setting.DataType)
                    });
                }
                return Results.Json(result, CloudState.Json);
            }));

            app.MapGet("/api/DeviceData/{serialNumber}/History", (HttpContext c, string serialNumber, string channel, int hours) =>
                Series(state, c, serialNumber, channel, TimeSpan.FromHours(Math.Max(1, Math.Min(hours, 24 * 365))), hours * 60 / 500));
            app.MapGet("/api/DeviceData/{serialNumber}/Day", (HttpContext c, string serialNumber, string channel) =>
                Series(state, c, serialNumber, channel, TimeSpan.FromDays(1), 0));
            app.MapGet("/api/DeviceData/{serialNumber}/Month", (HttpContext c, string serialNumber, string channel) =>
                Series(state, c, serialNumber, channel, TimeSpan.FromDays(30), 60));
            app.MapGet("/api/DeviceData/{serialNumber}/Year", (HttpContext c, string serialNumber, string channel) =>
                Series(state, c, serialNumber, channel, TimeSpan.FromDays(365), 24 * 60));
            #endregion

            #region Device settings
            app.MapGet("/api/DeviceSettings", (HttpContext c) => Guard(state, c, user =>
                Results.Json(VisibleDevices(state, user).SelectMany(d => d.Settings.OrderBy(s => s.Channel)).Select(s => SettingView(user, s)).ToList(), CloudState.Json)));

            app.MapGet("/api/DeviceSettings/{serialNumber}", (HttpContext c, string serialNumber) => Guard(state, c, user =>
            {
                var record = FindDevice(state, user, serialNumber);
                return record == null ? Error(404, "No device with that serial number.")
                    : Results.Json(record.Settings.OrderBy(s => s.Channel).Select(s => SettingView(user, s)).ToList(), CloudState.Json);
            }));
            #endregion

            #region Alarms
            app.MapGet("/api/DeviceAlarms/{serialNumber}", (HttpContext c, string serialNumber, int pageSize = 0, int pageIndex = 1) => Guard(state, c, user =>
            {
                var record = FindDevice(state, user, serialNumber);
                if (record == null) return Error(404, "No device with that serial number.");
                return Results.Json(AlarmsView(user, Page(state.Alarms(record, state.Start.AddDays(-365)), pageSize, pageIndex)), CloudState.Json);
            }));
            app.MapGet("/api/DeviceAlarms/{serialNumber}/24Hour", (HttpContext c, string serialNumber, string channel) =>
                AlarmWindow(state, c, serialNumber, channel, TimeSpan.FromDays(1)));
            app.MapGet("/api/DeviceAlarms/{serialNumber}/30Day", (HttpContext c, string serialNumber, string channel) =>
                AlarmWindow(state, c, serialNumber, channel, TimeSpan.FromDays(30)));
            app.MapGet("/api/DeviceAlarms/{serialNumber}/1Year", (HttpContext c, string serialNumber, string channel) =>
                AlarmWindow(state, c, serialNumber, channel, TimeSpan.FromDays(365)));

            app.MapPut("/api/DeviceAlarms", (HttpContext c, [FromBody] DeviceAlarmVm alarm) => Guard(state, c, user =>
            {
                var record = FindDevice(state, user, alarm.SerialNumber);
                if (record == null) return Error(404, "No device with that serial number.");
                if (!state.Alarms(record, state.Start.AddDays(-365), alarm.Channel).Any(a => a.Id == alarm.Id)) return Error(404, "No such alarm.");
                state.AlarmEdits[alarm.Id] = new DeviceAlarmVm { Id = alarm.Id, Comments = alarm.Comments, CommentThread = alarm.CommentThread, ModifiedAt = DateTime.Now, ModifiedBy = user.User.UserName };
                return Results.Ok();
            }));
            #endregion

            #region Trips
            foreach (var path in new[] { "/api/Trips", "/api/Trips/Lite" })
                app.MapGet(path, (HttpContext c) => Guard(state, c, user =>
                    Results.Json(VisibleTrips(state, user).OrderByDescending(t => t.Trip.StartTime).Select(t => TripView(c, user, t)).ToList(), CloudState.Json)));

            app.MapGet("/api/Trips/{id}/Curve", (HttpContext c, string id, string sensor) => Guard(state, c, user =>
            {
                var trip = VisibleTrips(state, user).FirstOrDefault(t => t.Trip.Id == id);
                if (trip == null) return Error(404, "No such trip.");
                var dataType = trip.Trip.TripSettings?.FirstOrDefault(s => s.ChannelName == sensor)?.DataType;
                return Results.Json(trip.Data.Where(d => d.Channel == sensor).OrderBy(d => d.Timestamp)
                    .Select(d => { var v = Clone(d); v.Data = Out(user, dataType, d.Data); return v; }).ToList(), CloudState.Json);
            }));

            app.MapGet("/api/Trips/{id}/Summary", (HttpContext c, string id) => Guard(state, c, user =>
            {
                var trip = VisibleTrips(state, user).FirstOrDefault(t => t.Trip.Id == id);
                if (trip == null) return Error(404, "No such trip.");
                var channels = new List<LoggerChannelDetailVm>();
                foreach (var s in trip.Trip.TripSettings ?? new List<TripSettingVm>())
                {
                    var data = trip.Data.Where(d => d.Channel == s.ChannelName).Select(d => d.Data).ToList();
                    channels.Add(new LoggerChannelDetailVm
                    {
                        Name = s.ChannelName,
                        Min = data.Count == 0 ? "--" : F(Out(user, s.DataType, data.Min())),
                        Max = data.Count == 0 ? "--" : F(Out(user, s.DataType, data.Max())),
                        Kmt = data.Count == 0 || s.DataType != "Temperature" ? "--" : F(Out(user, s.DataType, CloudState.Mkt(data))),
                        TimeInAlarm = Duration(TimeSpan.FromMinutes(data.Count(v => v < s.Min || v > s.Max) * (double)Math.Max(1, trip.Trip.LoggingInterval)))
                    });
                }
                return Results.Json(new TripSummaryVm { Id = trip.Trip.Id, DeviceName = trip.Trip.Name, SerialNumber = trip.Trip.SerialNumber, LocationId = trip.Trip.LocationId, Channels = channels }, CloudState.Json);
            }));

            app.MapPost("/api/Trips/Delete", (HttpContext c, [FromBody] TripVm body) => Guard(state, c, user =>
            {
                var trip = VisibleTrips(state, user).FirstOrDefault(t => t.Trip.Id == body.Id);
                if (trip == null) return Error(404, "No such trip.");
                trip.Trip.IsDeleted = true;
                return Results.Ok();
            }));

            // The trip's events, at the absolute address TripVm.TripUploadEventsUrl gives; read without a token, in the units of the user it names.
            app.MapGet("/api/Trips/{id}/Events", (string id, long userId) =>
            {
                lock (state.Lock)
                {
                    var trip = state.Trips.FirstOrDefault(t => t.Trip.Id == id && !t.Trip.IsDeleted);
                    var user = state.Users.FirstOrDefault(u => u.User.Id == userId && trip != null && InAccount(u, trip.Trip.AccountId));
                    return user == null ? Error(404, "No such trip.") : Results.Json(AlarmsView(user, trip.Events.OrderBy(e => e.Timestamp)), CloudState.Json);
                }
            });

            app.MapPost("/api/Trips", async (HttpContext c) =>
            {
                var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var boundary = Microsoft.Net.Http.Headers.HeaderUtilities.RemoveQuotes(Microsoft.Net.Http.Headers.MediaTypeHeaderValue.Parse(c.Request.ContentType ?? "").Boundary).Value;
                if (string.IsNullOrEmpty(boundary)) return Error(400, "A multipart body is expected.");
                var reader = new MultipartReader(boundary, c.Request.Body);
                for (var section = await reader.ReadNextSectionAsync(); section != null; section = await reader.ReadNextSectionAsync())
                {
                    var text = await new StreamReader(section.Body, Encoding.UTF8).ReadToEndAsync();
                    // Form fields carry name=; the two files carry only their part name as disposition type and a file name.
                    if (!ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out var disposition)) continue;
                    var name = disposition.Name?.Trim('"');
                    if (string.IsNullOrEmpty(name))
                    {
                        name = disposition.DispositionType;
                        try { text = Encoding.UTF8.GetString(Convert.FromBase64String(text.Trim())); }
                        catch (FormatException) { return Error(400, name + " is not base64 text."); }
                    }
                    fields[name] = text;
                }
                string Field(string key) => fields.TryGetValue(key, out var v) ? v : null;
                // The JSON parts are written by Json.NET from the app's models (TripSettingVm, DeviceDataVm, DeviceAlarmVm fields).
                List<T> Parts<T>(string key) =>
                    (string.IsNullOrWhiteSpace(Field(key)) ? null : JsonSerializer.Deserialize<List<T>>(Field(key), CloudState.Json)) ?? new List<T>();
                DateTime? Time(string key) =>
                    DateTime.TryParse(Field(key), CultureInfo.CurrentCulture, DateTimeStyles.None, out var t) ? t
                    : DateTime.TryParse(Field(key), Inv, DateTimeStyles.None, out t) ? t : null;
                return Guard(state, c, user =>
                {
                    if (string.IsNullOrWhiteSpace(Field("Name"))) return Error(400, "A trip needs a name.");
                    if (string.IsNullOrWhiteSpace(Field("SerialNumber"))) return Error(400, "A trip needs the logger's serial number.");
                    if (!long.TryParse(Field("LocationId"), out var locationId) || !AccountLocations(state, user).Any(l => l.Id == locationId))
                        return Error(400, "Unknown location.");
                    long.TryParse(Field("DeviceModelId"), out var modelId);
                    int.TryParse(Field("LoggingInterval"), out var interval);
                    bool.TryParse(Field("IsAlarmEnabled"), out var alarmEnabled);
                    var trip = new TripVm
                    {
                        Id = "trip-" + state.NextId(),
                        AccountId = user.User.AccountId,
                        Name = Field("Name").Trim(),
                        SerialNumber = Field("SerialNumber").Trim(),
                        DeviceModelId = modelId,
                        LocationId = locationId,
                        LoggingInterval = interval,
                        IsAlarmEnabled = alarmEnabled,
                        TripSettings = Parts<TripSettingVm>("TripSettings")
                    };
                    var record = new TripRecord { Trip = trip, Data = Parts<DeviceDataVm>("TripUploadData"), Events = Parts<DeviceAlarmVm>("TripUploadEvents") };
                    foreach (var s in trip.TripSettings)
                    {
                        s.AccountId = trip.AccountId;
                        s.TripId = trip.Id;
                    }
                    foreach (var d in record.Data)
                    {
                        d.AccountId = trip.AccountId;
                        d.SerialNumber = trip.SerialNumber;
                    }
                    foreach (var e in record.Events)
                    {
                        e.Id = CloudState.AlarmId(trip.Id, e.Channel ?? "", e.Timestamp);
                        e.AccountId = trip.AccountId;
                        e.SerialNumber = trip.SerialNumber;
                        e.UiType = UiType.BridaRa;
                        e.DataType ??= trip.TripSettings.FirstOrDefault(s => s.ChannelName == e.Channel)?.DataType;
                    }
                    trip.StartTime = Time("StartTime") ?? (record.Data.Count > 0 ? record.Data.Min(d => d.Timestamp) : DateTime.Now);
                    trip.EndTime = Time("EndTime") ?? (record.Data.Count > 0 ? record.Data.Max(d => d.Timestamp) : DateTime.Now);
                    state.Trips.Add(record);
                    Console.WriteLine($"[cloud] trip '{trip.Name}' from {trip.SerialNumber}: {record.Data.Count} readings, {record.Events.Count} events");
                    return Results.Json(TripView(c, user, record), CloudState.Json);
                });
            });
            #endregion

            #region Locations
            app.MapGet("/api/Locations", (HttpContext c) => Guard(state, c, user =>
                Results.Json(AccountLocations(state, user).OrderBy(l => l.Name).Select(l => LocationView(state, user, l, false)).ToList(), CloudState.Json)));

            app.MapGet("/api/Locations/User", (HttpContext c) => Guard(state, c, user =>
                Results.Json(AccountLocations(state, user).Where(l => user.LocationIds.Contains(l.Id) && !l.IsTransportLocation).OrderBy(l => l.Name)
                    .Select(l => LocationView(state, user, l, false)).ToList(), CloudState.Json)));

            app.MapGet("/api/Locations/UserWithTransport", (HttpContext c) => Guard(state, c, user =>
                Results.Json(AccountLocations(state, user).Where(l => user.LocationIds.Contains(l.Id) || l.IsTransportLocation).OrderBy(l => l.Name)
                    .Select(l => LocationView(state, user, l, false)).ToList(), CloudState.Json)));

            app.MapGet("/api/Locations/WithDevices", (HttpContext c, int pageSize = 0, int pageIndex = 1) => Guard(state, c, user =>
                Results.Json(Page(AccountLocations(state, user).Where(l => user.User.IsAdmin || user.LocationIds.Contains(l.Id)).OrderBy(l => l.Name), pageSize, pageIndex)
                    .Select(l => LocationView(state, user, l, true)).ToList(), CloudState.Json)));

            app.MapGet("/api/Locations/{id:long}", (HttpContext c, long id) => Guard(state, c, user =>
            {
                var location = AccountLocations(state, user).FirstOrDefault(l => l.Id == id);
                return location == null ? Error(404, "No such location.") : Results.Json(LocationView(state, user, location, true), CloudState.Json);
            }));

            app.MapPost("/api/Locations", (HttpContext c, [FromBody] LocationVm location) => Guard(state, c, user =>
            {
                if (string.IsNullOrWhiteSpace(location.Name)) return Error(400, "A location needs a name.");
                if (AccountLocations(state, user).Any(l => string.Equals(l.Name, location.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return Error(400, "A location with this name already exists.");
                if (location.ParentLocationId != 0 && !AccountLocations(state, user).Any(l => l.Id == location.ParentLocationId))
                    return Error(400, "Unknown parent location.");
                var stored = Clone(location);
                stored.Id = state.NextId();
                stored.AccountId = user.User.AccountId;
                stored.Name = location.Name.Trim();
                stored.IsActive = true;
                stored.CreatedAt = DateTime.Now;
                stored.CreatedBy = user.User.UserName;
                stored.ChildLocations = null; stored.Devices = null; stored.LocationUsers = null;
                state.Locations.Add(stored);
                foreach (var u in state.Users.Where(u => InAccount(u, stored.AccountId) && (u == user || (location.LocationUsers ?? new UserVm[0]).Any(x => x.Id == u.User.Id))))
                    u.LocationIds.Add(stored.Id);
                return Results.Json(LocationView(state, user, stored, true), CloudState.Json);
            }, adminOnly: true));

            app.MapPut("/api/Locations", (HttpContext c, [FromBody] LocationVm location) => Guard(state, c, user =>
            {
                var stored = AccountLocations(state, user).FirstOrDefault(l => l.Id == location.Id);
                if (stored == null) return Error(404, "No such location.");
                if (string.IsNullOrWhiteSpace(location.Name)) return Error(400, "A location needs a name.");
                if (AccountLocations(state, user).Any(l => l.Id != location.Id && string.Equals(l.Name, location.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return Error(400, "A location with this name already exists.");
                if (location.ParentLocationId == location.Id) return Error(400, "A location cannot be its own parent.");
                stored.Name = location.Name.Trim();
                stored.Description = location.Description;
                stored.Address1 = location.Address1; stored.Address2 = location.Address2;
                stored.City = location.City; stored.State = location.State; stored.Zip = location.Zip; stored.Country = location.Country;
                // Timezone and IsTransportLocation are kept: the app's location model does not carry them.
                stored.ParentLocationId = location.ParentLocationId;
                stored.ModifiedAt = DateTime.Now;
                stored.ModifiedBy = user.User.UserName;
                if (location.LocationUsers != null)
                    foreach (var u in state.Users.Where(u => InAccount(u, stored.AccountId)))
                    {
                        var linked = location.LocationUsers.Any(x => x.Id == u.User.Id);
                        if (linked && !u.LocationIds.Contains(stored.Id)) u.LocationIds.Add(stored.Id);
                        if (!linked && !u.User.IsAdmin) u.LocationIds.Remove(stored.Id);
                    }
                return Results.Json(LocationView(state, user, stored, true), CloudState.Json);
            }, adminOnly: true));

            app.MapDelete("/api/Locations/{id:long}", (HttpContext c, long id) => Guard(state, c, user =>
            {
                var stored = AccountLocations(state, user).FirstOrDefault(l => l.Id == id);
                if (stored == null) return Error(404, "No such location.");
                if (AccountDevices(state, user).Any(d => d.Device.LocationId == id && d.Device.IsActive != false))
                    return Error(400, "The location still has devices. Move them first.");
                if (AccountLocations(state, user).Any(l => l.ParentLocationId == id))
                    return Error(400, "The location still has sub-locations.");
                stored.IsActive = false;
                stored.ModifiedAt = DateTime.Now;
                return Results.Ok();
            }, adminOnly: true));
            #endregion

            #region Reports
            app.MapPost("/api/Reports", (HttpContext c, [FromBody] ReportRequestVm report) => Guard(state, c, user =>
            {
                if (string.IsNullOrWhiteSpace(report.Recipients)) return Error(400, "A report needs at least one recipient.");
                if ((report.SerialNumber == null || report.SerialNumber.Count == 0) && string.IsNullOrWhiteSpace(report.FilterQuery))
                    return Error(400, "A report needs at least one device or trip.");
                if (report.Duration == ReportDuration.Custom && (report.CustomStartDate == null || report.CustomEndDate == null || report.CustomStartDate >= report.CustomEndDate))
                    return Error(400, "A custom period needs a start before its end.");
                if (report.ReportType == ReportType.EncryptedPdf && string.IsNullOrEmpty(report.Password))
                    return Error(400, "A secured PDF needs a password.");
                var unknown = (report.SerialNumber ?? new List<string>()).Where(s => FindDevice(state, user, s) == null && !VisibleTrips(state, user).Any(t => t.Trip.Id == s)).ToList();
                if (unknown.Count > 0) return Error(400, "Unknown device or trip: " + string.Join(", ", unknown));
                var stored = Clone(report);
                stored.Id = state.NextId();
                stored.UserId = user.User.Id;
                stored.Requestor = string.IsNullOrEmpty(report.Requestor) ? user.User.UserName : report.Requestor;
                stored.RequestCreated = DateTime.Now;
                stored.Password = string.IsNullOrEmpty(report.Password) ? null : "***";
                // The report is only stored and logged here; nothing builds or sends it, and a
                // given password is kept only as a mask.
                state.Reports.Add(stored);
                Console.WriteLine($"[cloud] report {stored.ReportType} ({stored.Duration}) for {string.Join(",", stored.SerialNumber ?? new List<string>())}{stored.FilterQuery} to {stored.Recipients}");
                return Results.Ok();
            }));
            #endregion

            #region Users
            app.MapGet("/api/Users", (HttpContext c) => Guard(state, c, user =>
                Results.Json(state.Users.Where(u => InAccount(user, u.User.AccountId) && !u.User.IsDeactivated).OrderBy(u => u.User.LastName)
                    .Select(u => UserView(state, u, true)).ToList(), CloudState.Json)));

            app.MapGet("/api/Users/ByUsername", (HttpContext c, string username) => Guard(state, c, user =>
            {
                var found = state.Users.FirstOrDefault(u => InAccount(user, u.User.AccountId) && !u.User.IsDeactivated
                    && (string.Equals(u.User.UserName, username?.Trim(), StringComparison.OrdinalIgnoreCase) || string.Equals(u.User.Email, username?.Trim(), StringComparison.OrdinalIgnoreCase)));
                return found == null ? Error(404, "No such user.") : Results.Json(UserView(state, found, true), CloudState.Json);
            }));

            app.MapGet("/api/Users/{id:long}", (HttpContext c, long id) => Guard(state, c, user =>
            {
                var found = state.Users.FirstOrDefault(u => InAccount(user, u.User.AccountId) && u.User.Id == id);
                return found == null ? Error(404, "No such user.") : Results.Json(UserView(state, found, true), CloudState.Json);
            }));

            app.MapPost("/api/Users", (HttpContext c, [FromBody] UserVm body) => Guard(state, c, user =>
            {
                if (string.IsNullOrWhiteSpace(body.Email)) return Error(400, "A user needs an e-mail address.");
                // The app's user form has no user-name field: the e-mail is the user name then.
                if (string.IsNullOrWhiteSpace(body.UserName)) body.UserName = body.Email;
                if (string.IsNullOrEmpty(body.Password) || body.Password.Length < 6) return Error(400, "The password must be at least 6 characters long.");
                if (state.Users.Any(u => !u.User.IsDeactivated && string.Equals(u.User.UserName, body.UserName.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return Error(400, "This user name is taken.");
                if (state.Users.Any(u => !u.User.IsDeactivated && string.Equals(u.User.Email, body.Email.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return Error(400, "This e-mail address is already in use.");
                var stored = Clone(body);
                stored.Id = state.NextId();
                stored.AccountId = user.User.AccountId;
                stored.UserName = body.UserName.Trim();
                stored.Email = body.Email.Trim();
                stored.Password = null; stored.ConfirmPassword = null; stored.PasswordHash = null;
                stored.Account = null; stored.UserLocations = null; stored.UserDeviceRegistrations = null;
                stored.CreatedAt = DateTime.Now;
                stored.CreatedBy = user.User.UserName;
                stored.UserPreferences = body.UserPreferences != null && body.UserPreferences.Count > 0
                    ? body.UserPreferences.Select(p => { var q = Clone(p); q.UserId = stored.Id; return q; }).ToList()
                    : state.NewPreferences(stored.Id);
                var locations = (body.UserLocations ?? new List<LocationVm>()).Select(l => l.Id).Where(id => AccountLocations(state, user).Any(l => l.Id == id)).ToList();
                state.Users.Add(new UserRecord { User = stored, Password = body.Password, LocationIds = locations });
                return Results.Json(UserView(state, state.Users.Last(), true), CloudState.Json);
            }, adminOnly: true));

            app.MapPut("/api/Users", (HttpContext c, [FromBody] UserVm body) => Guard(state, c, user =>
            {
                var found = state.Users.FirstOrDefault(u => InAccount(user, u.User.AccountId) && u.User.Id == body.Id && !u.User.IsDeactivated);
                if (found == null) return Error(404, "No such user.");
                if (!user.User.IsAdmin && found != user) return Error(403, "Only an administrator may edit other users.");
                if (string.IsNullOrWhiteSpace(body.Email)) return Error(400, "A user needs an e-mail address.");
                if (state.Users.Any(u => u != found && !u.User.IsDeactivated && string.Equals(u.User.Email, body.Email.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return Error(400, "This e-mail address is already in use.");
                if (!string.IsNullOrEmpty(body.Password))
                {
                    if (body.Password.Length < 6) return Error(400, "The password must be at least 6 characters long.");
                    found.Password = body.Password;
                }
                var u2 = found.User;
                u2.Email = body.Email.Trim();
                u2.FirstName = body.FirstName;
                u2.LastName = body.LastName;
                u2.CountryCode = body.CountryCode;
                u2.PhoneNumber = body.PhoneNumber;
                u2.Country = body.Country ?? u2.Country;
                u2.IsSMSEnabled = body.IsSMSEnabled;
                u2.IsEmailEnabled = body.IsEmailEnabled;
                u2.IsPushEnabled = body.IsPushEnabled;
                if (user.User.IsAdmin && found != user) u2.IsAdmin = body.IsAdmin;
                if (body.UserPreferences != null && body.UserPreferences.Count > 0)
                    u2.UserPreferences = body.UserPreferences.Select(p => { var q = Clone(p); q.UserId = u2.Id; return q; }).ToList();
                if (user.User.IsAdmin && body.UserLocations != null)
                    found.LocationIds = body.UserLocations.Select(l => l.Id).Where(id => AccountLocations(state, user).Any(l => l.Id == id)).ToList();
                u2.ModifiedAt = DateTime.Now;
                u2.ModifiedBy = user.User.UserName;
                return Results.Json(UserView(state, found, true), CloudState.Json);
            }));

            app.MapDelete("/api/Users/{id:long}", (HttpContext c, long id) => Guard(state, c, user =>
            {
                var found = state.Users.FirstOrDefault(u => InAccount(user, u.User.AccountId) && u.User.Id == id && !u.User.IsDeactivated);
                if (found == null) return Error(404, "No such user.");
                if (found == user) return Error(400, "You cannot delete yourself.");
                found.User.IsDeactivated = true;
                found.User.ModifiedAt = DateTime.Now;
                foreach (var token in state.Tokens.Where(t => t.Value == id).Select(t => t.Key).ToList()) state.Tokens.Remove(token);
                return Results.Ok();
            }, adminOnly: true));
            #endregion
        }
    }
}
