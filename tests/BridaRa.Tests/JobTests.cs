/*
 * Drives the app's screens through the fixture as a user would, passing commands such as "tap",
 * "type", "row", "scroll" and "push" to Do. It compares what the pages and view models show with
 * values read straight from the shared cloud state, or fetched through f.Api with the signed-in
 * token. All tests share one fixture through the "Phone" collection, so they run on the same app
 * and data. A test that changes cloud records either wraps the change in Keep, whose restore
 * action puts the named fields back from a snapshot when the using block ends, or adds records
 * under Cloud.Lock and removes them in a finally block. Small helpers find records by name and
 * open a device or trip from its list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BridaRa.Services;
using BridaRa.ViewModels;
using BridaRa.Views;
using Common.Xamarin.Device;
using Common.Xamarin.Device.Alarm;
using DeviceCloudServer;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

namespace BridaRa.Tests
{
    /// <summary>
    /// One test a job of the app (the Bluetooth ones are in BluetoothTests), run on the phone stand-in as a
    /// user runs it, against the server stand-in; expected values are read from the server.
    /// </summary>
    [Collection("Phone")]
    public class JobTests
    {
        /// <summary>
        /// The shared fixture: its phone, server state, API client and command runner persist
        /// across the tests of the collection.
        /// </summary>
        private readonly AppFixture f;

        public JobTests(AppFixture fixture)
        {
            f = fixture;
        }

        private CloudState Cloud => f.Cloud;

        /// <summary>
        /// First throws when no device has that name, so a renamed seed record fails here rather
        /// than later.
        /// </summary>
        private DeviceRecord Device(string name) => Cloud.Devices.First(d => d.Device.Name == name);

        /// <summary>
        /// Rebuilds the list the Devices tab should show for a user: same account, not explicitly
        /// inactive (a null IsActive counts as active), at one of the user's locations, sorted by
        /// name. A device with no location is treated as location 0, so it appears only for a user
        /// whose location ids include 0.
        /// </summary>
        private List<string> ActiveDeviceNames(string user)
        {
            var record = Cloud.Users.First(u => u.User.UserName == user);
            return Cloud.Devices.Where(d => d.Device.AccountId == record.User.AccountId && d.Device.IsActive != false
                    && record.LocationIds.Contains(d.Device.LocationId ?? 0))
                .Select(d => d.Device.Name).OrderBy(n => n).ToList();
        }

        /// <summary>Devices tab, then the device's row: its info pages (graph on top).</summary>
        private void OpenDevice(string name, string user = "admin")
        {
            f.Open("Devices", user);
            // RowOf gives the row index of a name in the current list, so the tap lands on that
            // device whatever its position.
            f.Do("row List_Devices " + f.RowOf("List_Devices", name));
            // The device pages sit inside a parent page titled with the device name; checking that
            // title confirms the tap opened the right device.
            Assert.Equal(name, f.Phone.Invoke(() => ((Page)f.Page.Parent).Title));
        }

        private void OpenTrip(string name)
        {
            f.Open("TripsGo");
            f.Do("row TripsList " + f.RowOf("TripsList", name));
        }

        [Fact]
        public void Start_ShowsLoginPage()
        {
            // Signing out before the restart keeps stored credentials from skipping the login
            // page.
            f.SignOut();
            f.Restart();

            Assert.IsType<LoginPageXaml>(f.Page);
            Assert.IsType<AppEnvironment.LocalhostEnvironment>(AppEnvironment.Current);
            Assert.Equal(new Uri("http://localhost:5000"), AppEnvironment.Current.BaseApiUri);
            Assert.Null(f.ViewModel<LoginPageViewModel>().UserName);
        }

        [Fact]
        public void SignIn_LandsOnDevicesListAndSignsInAgainOnNextStart()
        {
            f.SignOut();
            f.SignIn("user");

            Assert.IsType<DevicesPage>(f.Page);
            Assert.IsType<TLMasterDetailPage>(f.Phone.Application.MainPage);
            // The data service is read from the view model's private field, and its device models
            // must match the server's, in the same order.
            var data = AppFixture.Field<IDataService>(f.ViewModel<DevicesPageViewModel>(), "_dataService");
            Assert.Equal(Cloud.Models.Select(m => m.Model), data.DeviceModels.Select(m => m.Model));
            Assert.Equal(ActiveDeviceNames("user"), f.Rows("List_Devices").Select(r => ((DeviceViewModel)r.Item).Name));

            // The password is expected in LocalSettingsService, but not under a plain "password"
            // key of the settings plugin.
            var password = Cloud.Users.First(u => u.User.UserName == "user").Password;
            Assert.Equal(password, new LocalSettingsService().Password);
            Assert.Null(Plugin.Settings.CrossSettings.Current.GetValueOrDefault("password", (string)null));

            // After the restart, the app is expected to sign in with the stored credentials and
            // land on the device list.
            f.Restart();
            Assert.IsType<DevicesPage>(f.Page);
            Assert.Equal(ActiveDeviceNames("user"), f.Rows("List_Devices").Select(r => ((DeviceViewModel)r.Item).Name));
        }

        [Fact]
        public void ForgotPassword_SendsResetForTypedEmail()
        {
            f.SignOut();
            f.Do("type EmailEntry user@bridara.example");
            f.Do("tap ForgotPasswordButton");

            Assert.Equal("user@bridara.example", Cloud.PasswordResets.Last().Email);
        }

        [Fact]
        public void MenuAndLogout_WelcomesTabsRemembersAndLogsOut()
        {
            f.SignIn("admin");
            var menu = (TLMasterDetailPage)f.Phone.Application.MainPage;
            // The menu's view model is read on the phone's UI thread through Invoke, as other page
            // properties are in these tests.
            var vm = f.Phone.Invoke(() => (TLMasterDetailPageViewModel)menu.BindingContext);
            var admin = Cloud.Users.First(u => u.User.UserName == "admin").User;
            Assert.Equal("Welcome " + admin.FirstName, vm.UserName);
            // The Trips tab follows the account's flag; the user signed in later as "other" is
            // expected not to see it.
            Assert.Equal(Cloud.Accounts.First(a => a.Id == admin.AccountId).IsTraceableGoEnabled, vm.IsTripsTabVisible);

            f.Do("tap Button_GoToUsers");
            Assert.IsType<UsersPage>(f.Page);
            Assert.Equal(5, new LocalSettingsService().SelectedTabIndex);
            // The selected menu row takes the app's resource colour, checked here on the row named
            // Users.
            Assert.Equal((Color)Application.Current.Resources["HamburgerMenuSelectedItemColor"],
                f.Phone.Invoke(() => menu.FindByName<StackLayout>("Users").BackgroundColor));

            f.Logout();
            Assert.IsType<LoginPageXaml>(f.Page);
            // Logout is expected to clear the stored user name.
            Assert.Null(new LocalSettingsService().Username);

            f.SignIn("other");
            var other = f.Phone.Invoke(() => (TLMasterDetailPageViewModel)f.Phone.Application.MainPage.BindingContext);
            Assert.False(other.IsTripsTabVisible);
        }

        [Fact]
        public void DevicesList_ShowsActiveDevicesOfUserLocationsPagedBy15()
        {
            var template = Device("Pharmacy shelf");
            // Fifteen copies of one device push the account past one page. Each gets a new id,
            // serials 6537901 to 6537915 and names "Shelf 01" to "Shelf 15". They share the
            // template's settings and readings lists.
            var extra = Enumerable.Range(1, 15).Select(i =>
            {
                var device = AppFixture.Copy(template.Device);
                device.Id = Cloud.NextId();
                device.SerialNumber = "65379" + i.ToString("00");
                device.Name = "Shelf " + i.ToString("00");
                return new DeviceRecord { Device = device, Settings = template.Settings, Profiles = template.Profiles, ReadingsFrom = template.ReadingsFrom };
            }).ToList();
            // The server reads these lists while the app runs, so additions and removals take
            // Cloud.Lock.
            lock (Cloud.Lock)
                Cloud.Devices.AddRange(extra);
            try
            {
                f.Open("Devices");
                var expected = ActiveDeviceNames("admin");
                // The first page holds the first 15 names of the sorted expected list. Scrolling
                // is expected to load the rest, so that the full list shows in the same order.
                Assert.Equal(expected.Take(15), f.Rows("List_Devices").Select(r => ((DeviceViewModel)r.Item).Name));
                f.Do("scroll List_Devices");
                var shown = f.Rows("List_Devices").Select(r => (DeviceViewModel)r.Item).ToList();
                Assert.Equal(expected, shown.Select(d => d.Name));

                // The aisle device's summary in the list must match the latest data the API serves
                // for serial 6537101.
                var served = f.Api.GetLatestDeviceData("6537101", f.Token()).GetAwaiter().GetResult();
                var aisle = shown.First(d => d.SerialNumber == "6537101").DeviceSummary;
                Assert.Equal(served.Channels.Select(c => c.Reading), aisle.Channels.Select(c => c.Reading));
                Assert.Equal(served.DeviceAlarmState, aisle.DeviceAlarmState);
                Assert.Contains(f.Phone.Invoke(() => f.Page.ToolbarItems.Select(t => t.AutomationId).ToList()), id => id == "Button_GoToAddDevice");
                f.Do("row List_Devices 0");
                Assert.Equal(shown[0].Name, f.Phone.Invoke(() => ((Page)f.Page.Parent).Title));
            }
            finally
            {
                // Removal runs in finally, so a failed assertion does not leave the extra devices
                // for later tests.
                lock (Cloud.Lock)
                    Cloud.Devices.RemoveAll(extra.Contains);
            }

            // A non-admin user is expected to get no toolbar items, and so no add-device button.
            f.Open("Devices", "user");
            Assert.Empty(f.Phone.Invoke(() => f.Page.ToolbarItems.ToList()));
        }

        [Fact]
        public void InactiveDevices_ListsThemAndActivateReactivates()
        {
            var freezer = Device("Old freezer");
            using (f.Keep(freezer.Device, (device, copy) => device.IsActive = copy.IsActive))
            {
                f.Open("InactiveDevices");
                // Inactive here means IsActive is explicitly false, unlike ActiveDeviceNames,
                // where null counts as active.
                var inactive = Cloud.Devices.Where(d => d.Device.AccountId == 1 && d.Device.IsActive == false).Select(d => d.Device.Name).OrderBy(n => n);
                Assert.Equal(inactive, f.Rows("List_Devices").Select(r => ((DeviceViewModel)r.Item).Name));

                f.Do("row List_Devices " + f.RowOf("List_Devices", "Old freezer"));
                f.Do("tap Settings");
                // Activation is started from the inactive device's settings page and must write
                // IsActive true into the cloud record.
                f.Do("tap Button_ActivateDevice", "1");

                Assert.True(freezer.Device.IsActive);
            }
        }

        [Fact]
        public void DeviceGraph_ShowsLatestReadingsAndSeriesPerChannel()
        {
            OpenDevice("Warehouse aisle 3");
            var vm = f.ViewModel<DeviceGraphInfoPageViewModel>();
            var token = f.Token();
            // The latest data and the series are fetched through the API with the same token, so
            // the comparison uses what the server sends.
            var served = f.Api.GetLatestDeviceData("6537101", token).GetAwaiter().GetResult();

            Assert.Equal("sensor1", vm.SelectedChannel.Name);
            Assert.Equal(served.Channels[0].Reading, vm.SelectedChannel.Reading);
            Assert.Equal(served.WifiStrength, vm.SelectedDevice.WifiStrength);
            Assert.Equal(served.Battery, vm.SelectedDevice.Battery);
            // The default timespan gives the day series. After moving to the next channel and
            // choosing one month, the points must equal sensor2's month series.
            Assert.Equal(f.Api.GetDeviceDay("6537101", "sensor1", token).GetAwaiter().GetResult().Select(p => p.Data), vm.SfDataPoints.Select(p => p.Data));

            f.Do("tap Button_GoToNextChannel");
            f.Do("tap Button_SelectOneMonthGraphTimespan");
            Assert.Equal("sensor2", vm.SelectedChannel.Name);
            Assert.Equal(f.Api.GetDeviceMonth("6537101", "sensor2", token).GetAwaiter().GetResult().Select(p => p.Data), vm.SfDataPoints.Select(p => p.Data));

            // Previous from sensor2 goes back to sensor1.
            f.Do("tap Button_GoToPreviousChannel");
            Assert.Equal("sensor1", vm.SelectedChannel.Name);
        }

        [Fact]
        public void DeviceHistoryAndAlarmComments_AlarmsNewestFirstAndCommentReachesServer()
        {
            OpenDevice("Warehouse aisle 3");
            f.Do("tap History");
            // The first screen shows page 1 at a size of 15; after scrolling, page 2 is appended
            // after it.
            var served = f.Api.GetEventHistory("6537101", 15, 1, f.Token()).GetAwaiter().GetResult();

            var alarms = f.Rows("List_DeviceAlarms").Select(r => (DeviceAlarmViewModel)r.Item).ToList();
            Assert.Equal(served.Select(a => a.Id), alarms.Select(a => a.Id));
            // The list must already be newest first, in the order the server gave.
            Assert.Equal(alarms.OrderByDescending(a => a.Timestamp).Select(a => a.Id), alarms.Select(a => a.Id));
            f.Do("scroll List_DeviceAlarms");
            var next = f.Api.GetEventHistory("6537101", 15, 2, f.Token()).GetAwaiter().GetResult();
            Assert.Equal(served.Concat(next).Select(a => a.Id), f.Rows("List_DeviceAlarms").Select(r => ((DeviceAlarmViewModel)r.Item).Id));

            // Alarms in state ReadingCorrect must show the alarm-out text in their row.
            var corrected = f.Rows("List_DeviceAlarms").Where(r => ((DeviceAlarmViewModel)r.Item).AlarmState == DeviceCloud.Domain.AlarmState.ReadingCorrect).ToList();
            Assert.NotEmpty(corrected);
            Assert.All(corrected, r => Assert.Contains(StringResources.AlarmOut, r.Text));

            f.Do("row List_DeviceAlarms 0");
            Assert.IsType<CommentsPage>(f.Page);
            f.Do("type Entry_NewComment Door was left open");
            var aisle = Device("Warehouse aisle 3").Device;
            // With the device's serial changed on the server, adding the comment is expected to
            // fail: it is not listed, and its text stays in the entry. Keep puts the serial back
            // before the second tap, which must store the comment under the first alarm's id.
            using (f.Keep(aisle, (device, copy) => device.SerialNumber = copy.SerialNumber))
            {
                aisle.SerialNumber = "6537999";
                f.Do("tap Button_AddNewComment");
            }
            Assert.DoesNotContain(f.Rows("List_Comments"), r => r.Text.Contains("Door was left open"));
            Assert.Equal("Door was left open", f.ViewModel<CommentsPageViewModel>().CommentContent);
            f.Do("tap Button_AddNewComment");

            Assert.Contains(Cloud.AlarmEdits[alarms[0].Id].CommentThread, c => c.Content == "Door was left open");
            Assert.Contains(f.Rows("List_Comments"), r => r.Text.Contains("Door was left open"));
        }

        [Fact]
        public void DeviceSummary_ShowsServerValuesPerChannel()
        {
            OpenDevice("Warehouse aisle 3");
            f.Do("tap Summary");
            var served = f.Api.GetDeviceSummary("6537101", f.Token()).GetAwaiter().GetResult();

            // Summary rows are taken from a capture of the screen and found by their label prefix.
            var rows = f.Phone.Capture().Items.Where(i => i.Kind == "row").Select(r => r.Text).ToList();
            string Row(string label) => rows.First(r => r.StartsWith(label));
            Assert.All(served, c =>
            {
                Assert.Contains(c.Current + c.UnitLabel, f.Screen);
                Assert.Contains(c.Max24Hour + c.UnitLabel, Row("Maximum"));
                Assert.Contains(c.Min30Day + c.UnitLabel, Row("Minimum"));
                // TimeInAlarm30Day is parsed as a TimeSpan and shown as days and hours only, each
                // left out when zero. For example, "1.02:30:00" should appear as "1d 2h" and
                // "02:30:00" as "2h".
                var inAlarm = TimeSpan.Parse(c.TimeInAlarm30Day);
                Assert.Contains((inAlarm.Days > 0 ? inAlarm.Days + "d " : "") + (inAlarm.Hours > 0 ? inAlarm.Hours + "h" : ""), Row("Time in Alarm"));
            });
            // Only the temperature channel's 24-hour kinetic value is checked, in the row starting
            // with "Kinetic".
            Assert.Contains(served.First(c => c.DataType == "Temperature").Mkt24Hour, Row("Kinetic"));

            // A serial number with a space: its settings do not match, and the readings show without limits.
            var template = Device("Pharmacy shelf");
            var spaced = AppFixture.Copy(template.Device);
            (spaced.Id, spaced.SerialNumber, spaced.Name) = (Cloud.NextId(), "6537 901", "Spaced shelf");
            var record = new DeviceRecord { Device = spaced, Profiles = template.Profiles, ReadingsFrom = template.ReadingsFrom,
                Settings = template.Settings.Select(t => { var c = AppFixture.Copy(t); c.SerialNumber = spaced.SerialNumber; return c; }).ToList() };
            lock (Cloud.Lock)
                Cloud.Devices.Add(record);
            try
            {
                OpenDevice("Spaced shelf");
                f.Do("tap Summary");
                // The page must load without setting its error flag.
                Assert.False(f.ViewModel<DeviceSummaryPageViewModel>().ErrorLoadingData);
            }
            finally
            {
                lock (Cloud.Lock)
                    Cloud.Devices.Remove(record);
            }
        }

        [Fact]
        public void DeviceSettings_SaveReachesServerAndDeactivate()
        {
            var cleanRoom = Device("Pharmacy clean room").Device;
            // Altitude set on the server before the page opens must appear on the settings page.
            using (f.Keep(cleanRoom, (device, copy) => device.Altitude = copy.Altitude))
            {
                cleanRoom.Altitude = 1500;
                OpenDevice("Pharmacy clean room");
                f.Do("tap Settings");
                Assert.Equal(1500, f.ViewModel<DeviceSettingsPageViewModel>().Altitude);
            }

            var shelf = Device("Pharmacy shelf");
            // Keep puts the record's Device and Settings back from its snapshot after the edits
            // and the deactivation.
            using (f.Keep(shelf, (record, copy) => { record.Device = copy.Device; record.Settings = copy.Settings; }))
            {
                OpenDevice("Pharmacy shelf");
                f.Do("tap Settings");
                // switchButton enters edit mode, and a second tap saves; Do returns the screen
                // text, which must contain the saved message.
                f.Do("tap switchButton");
                f.Do("type Entry_DeviceName Pharmacy shelf B");
                f.Do("type MaxEntry 60\\n");
                // The #1 suffix picks the second channel's alias entry, and the assertion checks
                // it on sensor2.
                f.Do("type Entry_DeviceSettingAlias#1 Shelf temperature");
                var saved = f.Do("tap switchButton");

                Assert.Contains(StringResources.SettingsSaved, saved);
                Assert.Equal("Pharmacy shelf B", shelf.Device.Name);
                Assert.Equal(60, shelf.Settings.First(s => s.ChannelName == "sensor1").Max);
                Assert.Equal("Shelf temperature", shelf.Settings.First(s => s.ChannelName == "sensor2").Alias);

                // After edit mode again, the delete with its second argument must make the device
                // inactive and drop it from the list.
                f.Do("tap switchButton");
                f.Do("tap delete", "1");
                Assert.False(shelf.Device.IsActive);
                Assert.IsType<DevicesPage>(f.Page);
                Assert.DoesNotContain(f.Rows("List_Devices"), r => r.Text.Contains("Pharmacy shelf"));
            }
        }

        [Fact]
        public void AddDevice_ScannedQrCodeVerifiedAndCreated()
        {
            var factory = AppFixture.FreeFactoryPair(Cloud, 21);
            f.Open("Devices");
            f.Do("tap Button_GoToAddDevice");
            f.Do("tap Button_GoToDeviceQRPage");
            Assert.IsType<QRPage>(f.Page);
            // The scanned text is the serial, the key, a date and the model code, separated by
            // semicolons. The app is expected to verify the pair and take the model from the last
            // field.
            f.Do($"type camera {factory.SerialNumber}; {factory.DeviceKey}; 7/1/2019; CC6537");

            var vm = f.ViewModel<AddDeviceViewModel>();
            Assert.Equal(factory.SerialNumber, vm.Device.SerialNumber);
            Assert.True(vm.IsVerified);
            Assert.Equal("CC6537", vm.Device.DeviceModel.Model);
            f.Do("type Entry_DeviceName Dock door");
            f.Do("tap Button_GoToAdditionalAddDeviceSettings");
            Assert.IsType<AddDeviceAdditionalSettingsPage>(f.Page);
            f.Do("tap DropDown_DeviceLocation", "Cold Room");
            f.Do("tap Button_SaveDevice");

            // Single fails if no device, or more than one, has the new serial.
            var created = Cloud.Devices.Single(d => d.Device.SerialNumber == factory.SerialNumber);
            Assert.Equal("Dock door", created.Device.Name);
            Assert.Equal(Cloud.Locations.First(l => l.Name == "Cold Room").Id, created.Device.LocationId);
            // The new device is expected to get settings for both channels, in order.
            Assert.Equal(new[] { "sensor1", "sensor2" }, created.Settings.Select(s => s.ChannelName));
            Assert.IsType<DevicesPage>(f.Page);
            Assert.Contains(f.Rows("List_Devices"), r => r.Text.Contains("Dock door"));
        }

        [Fact]
        public void Locations_AddEditDelete()
        {
            f.Open("Locations");
            // The admin sees the active locations of account 1; row text is trimmed before
            // comparing.
            Assert.Equal(Cloud.Locations.Where(l => l.AccountId == 1 && l.IsActive != false).Select(l => l.Name).OrderBy(n => n),
                f.Rows("LocationList").Select(r => r.Text.Trim()));

            f.Do("tap Button_GoToAddNewLocation");
            foreach (var (entry, text) in new[] { ("locationName", "Depot Kiel"), ("address1", "Kai 5"), ("city", "Kiel"), ("state", "SH"), ("zip", "24103"), ("country", "Germany") })
                f.Do($"type {entry} {text}");
            f.Do("tap switchButton");
            var added = Cloud.Locations.Single(l => l.Name == "Depot Kiel");
            Assert.Equal(1, added.AccountId);
            Assert.Equal("Kiel", added.City);

            f.Do("row LocationList " + f.RowOf("LocationList", "Depot Kiel"));
            var edit = f.ViewModel<AddEditLocationPageViewModel>();
            // Opening an existing row is expected to start in edit mode: Save and Cancel showing,
            // and the edit button hidden.
            Assert.Equal((true, false), (edit.SaveCancelVisible, edit.EditButtonVisible));
            f.Do("type description Harbour depot");
            f.Do("tap switchButton");
            Assert.Equal("Harbour depot", added.Description);

            f.Do("row LocationList " + f.RowOf("LocationList", "Depot Kiel"));
            f.Do("tap delete", "1");
            // Delete is a deactivation: the record stays, but IsActive becomes false.
            Assert.False(added.IsActive);
            Assert.DoesNotContain(f.Rows("LocationList"), r => r.Text.Contains("Depot Kiel"));

            f.Open("Locations", "user");
            var own = Cloud.Users.First(u => u.User.UserName == "user").LocationIds;
            // A plain user sees only their own locations, and no transport locations.
            Assert.Equal(Cloud.Locations.Where(l => own.Contains(l.Id) && !l.IsTransportLocation).Select(l => l.Name).OrderBy(n => n), f.Rows("LocationList").Select(r => r.Text.Trim()));
        }

        [Fact]
        public void Users_ListSegmentsAddEditOwnPreferencesDelete()
        {
            f.Open("Users");
            var vm = f.ViewModel<UsersPageViewModel>();
            var account = Cloud.Users.Where(u => u.User.AccountId == 1 && !u.User.IsDeactivated).Select(u => u.User).ToList();
            // Both sides are sorted, so only the set of full names is compared.
            Assert.Equal(account.Select(u => u.FirstName + " " + u.LastName).OrderBy(n => n), vm.Users.Select(u => u.FullName).OrderBy(n => n));
            f.Do("tap Admins");
            // The Admins segment lists only admins, in the account's order.
            Assert.Equal(account.Where(u => u.IsAdmin).Select(u => u.FirstName + " " + u.LastName), f.Rows("UsersList").Select(r => r.Text.Trim()));

            f.Do("tap All");
            f.Do("tap Button_GoToAddUser");
            // The chosen country sets the dialing code stored with the user, which is expected as
            // "+49".
            f.Do("tap Label_PhoneNumberCountryCode", "Germany");
            foreach (var (entry, text) in new[] { ("Entry_FirstName", "Nina"), ("Entry_LastName", "Neu"), ("Entry_Email", "nina@bridara.example"),
                         ("Entry_Password", "Start#2024"), ("Entry_ConfirmPassword", "Start#2024"), ("Entry_PhoneNumber", "4155550100") })
                f.Do($"type {entry} {text}");
            f.Do("tap Button_Save");
            var nina = Cloud.Users.Single(u => u.User.Email == "nina@bridara.example");
            Assert.Equal(("Start#2024", "+49"), (nina.Password, nina.User.CountryCode));
            Assert.Contains(f.Rows("UsersList"), r => r.Text.Contains("Nina Neu"));

            f.Do("row UsersList " + f.RowOf("UsersList", "Nina Neu"));
            f.Do("tap Button_Delete", "1");
            // Deleting a user sets IsDeactivated rather than removing the record.
            Assert.True(nina.User.IsDeactivated);

            var self = Cloud.Users.First(u => u.User.UserName == "admin").User;
            using (f.Keep(self, (user, copy) => user.UserPreferences = copy.UserPreferences))
            {
                f.Do("row UsersList " + f.RowOf("UsersList", self.FirstName + " " + self.LastName));
                f.Do("tap Button_SelectFahrenheitTemperature");
                f.Do("tap Button_Save");
                Assert.Equal("F", self.UserPreferences.First(p => p.DataTypeName == "Temperature").UnitLabel);
                // The change must reach both the server and the signed-in user held by the
                // authentication service, which is read from the view model's private field.
                var auth = AppFixture.Field<IAuthenticationService>(f.ViewModel<UsersPageViewModel>(), "_authenticationService");
                Assert.Equal("F", auth.LoggedInUser.UserPreferences.First(p => p.DataTypeName == "Temperature").UnitLabel);
            }
            f.Logout();
        }

        [Fact]
        public void Trips_ListAndSearch()
        {
            // The copy gets its own id, name and serial, but shares Data and Events with the
            // seeded trip.
            var seeded = Cloud.Trips.First();
            var copy = new TripRecord { Trip = AppFixture.Copy(seeded.Trip), Data = seeded.Data, Events = seeded.Events };
            copy.Trip.Id = "trip-copy";
            copy.Trip.Name = "Kiel - Berlin";
            copy.Trip.SerialNumber = "AB6537001";
            lock (Cloud.Lock)
                Cloud.Trips.Add(copy);
            try
            {
                f.Open("TripsGo");
                var names = Cloud.Trips.Where(t => t.Trip.AccountId == 1 && !t.Trip.IsDeleted).Select(t => t.Trip.Name).OrderBy(n => n);
                // The trip name is the row text before the first '|'.
                Assert.Equal(names, f.Rows("TripsList").Select(r => r.Text.Split('|')[0].Trim()).OrderBy(n => n));

                f.Do("type SearchBar Munich\\n");
                Assert.Equal(new[] { seeded.Trip.Name }, f.Rows("TripsList").Select(r => r.Text.Split('|')[0].Trim()));
                // "AB65" matches the copy's serial and not the seeded trip, so the search is
                // expected to cover serial numbers as well as names.
                f.Do("type SearchBar AB65\\n");
                Assert.Equal(new[] { copy.Trip.Name }, f.Rows("TripsList").Select(r => r.Text.Split('|')[0].Trim()));

                // A server fault while loading the list is told, and the page is not left busy.
                lock (Cloud.Lock)
                    Cloud.Trips.Add(new TripRecord());
                // A TripRecord with no Trip makes the server fail on the list. Open returns the
                // screen text, which must hold the error title. The finally removes that record,
                // by its null Trip, along with the copy.
                Assert.Contains(StringResources.RetrieveDataErrorTitle, f.Open("TripsGo"));
                Assert.False(f.ViewModel<TripsPageViewModel>().IsBusy);
            }
            finally
            {
                lock (Cloud.Lock)
                    Cloud.Trips.RemoveAll(t => t == copy || t.Trip == null);
            }
        }

        [Fact]
        public void TripInfo_SummaryGraphHistoryAndDelete()
        {
            var trip = Cloud.Trips.First();
            var admin = Cloud.Users.First(u => u.User.UserName == "admin").User;
            // The three Keeps restore the trip's deleted flag, the admin's preference list and the
            // trip's Data from their snapshots.
            using (f.Keep(trip.Trip, (t, copy) => t.IsDeleted = copy.IsDeleted))
            using (f.Keep(admin, (user, copy) => user.UserPreferences = copy.UserPreferences))
            using (f.Keep(trip, (t, copy) => t.Data = copy.Data))
            {
                // sensor2 reads a whole 20 throughout: its axis still has a height.
                trip.Data.Where(d => d.Channel == "sensor2").ToList().ForEach(d => d.Data = 20);
                // A Fahrenheit user: the trip's temperatures (stored in Celsius) come in F.
                var temperature = admin.UserPreferences.First(p => p.DataTypeName == "Temperature");
                (temperature.UnitName, temperature.UnitLabel, temperature.UoMId) = ("Fahrenheit", "F", 7);
                // Shown gives what a Fahrenheit user sees. Temperatures become C * 9 / 5 + 32,
                // rounded to one decimal, so 4.5 becomes 40.1; other data types are unchanged.
                double Shown(string dataType, double stored) => dataType == "Temperature" ? Math.Round(stored * 9 / 5 + 32, 1) : stored;
                // Signing out makes the next Open sign in again under the changed preference.
                f.SignOut();
                var token = f.Token();
                OpenTrip(trip.Trip.Name);
                var graph = f.ViewModel<TripGraphInfoPageViewModel>();
                Assert.Equal("sensor1", graph.SelectedTripChannel.ChannelName);
                Assert.Equal(f.Api.GetTripCurveData(trip.Trip.Id, "sensor1", token).GetAwaiter().GetResult().Select(p => p.Data), graph.SfDataPoints.Select(p => p.Data));
                f.Do("tap rightArrow");
                Assert.Equal("sensor2", graph.SelectedTripChannel.ChannelName);
                // With a flat series, max must still exceed min so the axis has height; the
                // message shows both values on failure.
                Assert.True(graph.GraphMax > graph.GraphMin, graph.GraphMin + " - " + graph.GraphMax);

                f.Do("tap History");
                var events = f.Rows("EventsList").Select(r => (DeviceAlarmViewModel)r.Item).ToList();
                Assert.Equal(trip.Events.Count, events.Count);
                // Events must be newest first. Each alarm text must start with the stored reading
                // passed through Shown and formatted with one decimal, so 4.5 shows as "40.1".
                Assert.Equal(events.OrderByDescending(e => e.Timestamp), events);
                Assert.All(trip.Events.OrderByDescending(e => e.Timestamp).Zip(events), p =>
                    Assert.StartsWith(Shown(p.First.DataType, double.Parse(p.First.AlarmData, CultureInfo.InvariantCulture)).ToString("0.0", CultureInfo.InvariantCulture), p.Second.AlarmData));

                f.Do("tap Summary");
                var summary = f.Api.GetTripSummary(trip.Trip.Id, token).GetAwaiter().GetResult();
                var channels = f.ViewModel<TripSummaryPageViewModel>().Channels;
                var units = admin.UserPreferences;
                // Unit looks up a channel's data type in the trip settings, then the admin's unit
                // label for that type. The server's Max and Min plus that label must match the
                // page's text.
                string Unit(string channel) => units.First(p => p.DataTypeName == trip.Trip.TripSettings.First(t => t.ChannelName == channel).DataType).UnitLabel;
                Assert.Equal(summary.Channels.Select(c => c.Max + Unit(c.Name)), channels.Select(c => c.Max));
                Assert.Equal(summary.Channels.Select(c => c.Min + Unit(c.Name)), channels.Select(c => c.Min));

                f.Do("tap Settings");
                Assert.Contains(trip.Trip.SerialNumber, f.Screen);
                // Limits appear as quoted converted numbers in the captured screen.
                Assert.All(trip.Trip.TripSettings, t => Assert.Contains($"\"{Shown(t.DataType, t.Min)}\"", f.Screen));
                Assert.All(trip.Trip.TripSettings, t => Assert.Contains($"\"{Shown(t.DataType, t.Max)}\"", f.Screen));
                // Deleted elsewhere meanwhile: the server refuses, and the page is not left busy.
                trip.Trip.IsDeleted = true;
                // While the trip is already deleted on the server, the delete is refused. The flag
                // is then cleared, and the second delete must set it.
                f.Do("tap DeleteButton", "1");
                Assert.False(f.ViewModel<TripSettingsPageViewModel>().IsBusy);
                trip.Trip.IsDeleted = false;
                f.Do("tap DeleteButton", "1");
                Assert.True(trip.Trip.IsDeleted);
                f.Logout();
            }
        }

        [Fact]
        public void TripReport_RequestReachesServer()
        {
            var trip = Cloud.Trips.First();
            OpenTrip(trip.Trip.Name);
            f.Do("tap Button_GoToTripReport");
            Assert.IsType<TripReportPage>(f.Page);
            // For a secured PDF with a password, the server record is expected to show
            // EncryptedPdf and the password masked as "***".
            f.Do("tap PDFSecuredSelected");
            f.Do("type Entry_ReportPassword Secret#1");
            f.Do("type Entry_ReportConfirmPassword Secret#1");
            f.Do("type EmailEntry qa@bridara.example\\n");
            // Counting the reports before sending lets Skip and Single check that exactly one
            // report was added.
            var count = Cloud.Reports.Count;
            f.Do("tap Button_SendReport");

            var report = Cloud.Reports.Skip(count).Single();
            Assert.Contains("qa@bridara.example", report.Recipients);
            // For a trip report, the SerialNumber array carries the trip id.
            Assert.Equal(new[] { trip.Trip.Id }, report.SerialNumber);
            Assert.Equal((DeviceCloud.Domain.ReportType.EncryptedPdf, "***"), (report.ReportType, report.Password));
        }

        [Fact]
        public void Reports_RequestForSelectedDeviceReachesServer()
        {
            f.Open("Reports");
            var location = Device("Warehouse aisle 3").Device.LocationId;
            // Choosing the device's location limits the device picker to that location's devices,
            // sorted by name.
            f.Do("tap DropDown_ReportLocation", Cloud.Locations.Single(l => l.Id == location).Name);
            f.Do("tap DropDown_ReportDevices");
            Assert.Equal(Cloud.Devices.Where(d => d.Device.LocationId == location).Select(d => d.Device.Name).OrderBy(n => n),
                f.Rows("DevicesList").Select(r => r.Text));
            f.Do("row DevicesList " + f.RowOf("DevicesList", "Warehouse aisle 3"));
            f.Do("tap MonthSelected");
            f.Do("tap CSVSelected");
            f.Do("type EmailEntry qa@bridara.example\\n");
            var count = Cloud.Reports.Count;
            f.Do("tap Button_SendReport");

            var report = Cloud.Reports.Skip(count).Single();
            Assert.Equal(new[] { "6537101" }, report.SerialNumber);
            Assert.Equal(DeviceCloud.Domain.ReportType.CsvReport, report.ReportType);
            Assert.Equal(DeviceCloud.Domain.ReportDuration.Month, report.Duration);
            // Recipients come back as one comma-separated string: the signed-in admin's address
            // first, then the typed one.
            Assert.Equal(new[] { "admin@bridara.example", "qa@bridara.example" }, report.Recipients.Split(',').Select(r => r.Trim()));
        }

        [Fact]
        public void About_ShowsTheInstalledVersionAndBuild()
        {
            f.SignIn();
            f.Try("tap Button_GoToAbout");

            Assert.Equal(7, new LocalSettingsService().SelectedTabIndex);
            var version = typeof(Phone).Assembly.GetName().Version;
            Assert.Contains("Label_AppVersion: Version: " + version.ToString(3), f.Screen);
            Assert.Contains("Label_AppBuild: Build: " + version.Revision, f.Screen);
        }

        [Fact]
        public void Push_OneHubRegistrationPerSignedInUserAndNotificationsForMessages()
        {
            f.SignIn("user");
            var id = Cloud.Users.First(u => u.User.UserName == "user").User.Id.ToString();
            // Signing in must leave exactly one hub registration, tagged with the user's id.
            var registration = Assert.Single(f.Phone.HubRegistrations);
            Assert.Contains(id, registration.Tags);

            var before = f.Phone.Notifications.Count;
            f.Do("push Door open in cold room");
            f.Do("push Battery low");
            var posted = f.Phone.Notifications.Skip(before).ToList();
            Assert.Equal(2, posted.Count);
            // Each push posts one notification. The second has the higher key, and its channel
            // must be one the notification manager created.
            Assert.True(posted[1].Key > posted[0].Key);
            Assert.Contains("Door open in cold room", posted[0].Value.Text);
            Assert.Contains("Battery low", posted[1].Value.Text);
            Assert.Contains(PhoneHost.Phone.NotificationManager.NotificationChannels, c => c.Id == posted[0].Value.ChannelId);

            // A refreshed token must replace the registration's handle rather than add a second
            // registration.
            var token = f.Phone.RefreshToken();
            registration = Assert.Single(f.Phone.HubRegistrations);
            Assert.Equal(token, registration.PNSHandle);
            Assert.Contains(id, registration.Tags);

            var play = Android.Gms.Common.GoogleApiAvailability.Instance;
            // With services availability set to update-required, OnResume must show that status's
            // error text. The finally sets Success again, so later resumes and tests see the
            // services available.
            play.Availability = Android.Gms.Common.ConnectionResult.ServiceVersionUpdateRequired;
            try
            {
                Assert.Contains(play.GetErrorString(play.Availability), f.Act(() => f.Phone.PushService.OnResume()));
            }
            finally
            {
                play.Availability = Android.Gms.Common.ConnectionResult.Success;
            }
            // With availability back to Success, no alert is expected.
            Assert.DoesNotContain("android alert", f.Act(() => f.Phone.PushService.OnResume()));

            f.Logout();
            // Logout must remove the registration.
            Assert.Empty(f.Phone.HubRegistrations);
        }
    }
}
