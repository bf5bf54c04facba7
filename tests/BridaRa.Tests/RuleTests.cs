/*
 * Checks through the app's own screens that invalid input is stopped before it reaches the fake
 * cloud, and that server refusals are shown to the user. Each test drives the UI with string
 * commands through the fixture and reads the text that comes back. It then compares counts or
 * records in f.Cloud with what was there before. The fixture is shared across the "Phone"
 * collection, so each test first signs out or opens a page to start from a known screen, and one
 * test ends by cancelling its editor.
 */
using System;
using System.Linq;
using BridaRa.ViewModels;
using BridaRa.Views;
using Xunit;

namespace BridaRa.Tests
{
    /// <summary>The rules and error paths the jobs rest on: what the app refuses, and what the server refuses and the app tells.</summary>
    [Collection("Phone")]
    public class RuleTests
    {
        private readonly AppFixture f;

        public RuleTests(AppFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void SignIn_Refused_ShowsServerReason()
        {
            // Signing out makes the login page current, whatever the previous test left on screen.
            f.SignOut();
            f.Do("type EmailEntry admin");
            f.Do("type PasswordEntry wrong-password");
            var result = f.Do("tap SignInButton");

            // This wording is not a StringResources entry, so it is matched literally.
            Assert.Contains("The user name or password is incorrect.", result);
            Assert.IsType<LoginPageXaml>(f.Page);
            // A fresh settings service reads the stored user name, and null shows that the failed
            // sign-in stored no user.
            Assert.Null(new Services.LocalSettingsService().Username);
        }

        [Fact]
        public void ForgotPassword_BlankField_IsTold()
        {
            f.SignOut();
            // The count is taken before acting, so the assertion below proves this tap sent no
            // reset request.
            var count = f.Cloud.PasswordResets.Count;
            f.Do("type EmailEntry");
            var result = f.Do("tap ForgotPasswordButton");

            Assert.Contains(StringResources.EmailError, result);
            Assert.Equal(count, f.Cloud.PasswordResets.Count);
        }

        [Fact]
        public void Comment_Empty_IsRefused()
        {
            f.Open("Devices");
            // RowOf finds the row index by its text, so the test does not depend on list order.
            f.Do("row List_Devices " + f.RowOf("List_Devices", "Warehouse aisle 3"));
            f.Do("tap History");
            f.Do("row List_DeviceAlarms 1");
            var vm = f.ViewModel<CommentsPageViewModel>();
            var edits = f.Cloud.AlarmEdits.Count;

            // Act runs view-model changes directly and returns the resulting text, as Do does for
            // UI commands.
            var result = f.Act(() =>
            {
                // Only whitespace is set, so the rule must treat blank text as empty, not just the
                // empty string.
                vm.CommentContent = "   ";
                vm.SaveComment.Execute(null);
            });

            Assert.Contains(StringResources.EmptyCommentError, result);
            Assert.Equal(edits, f.Cloud.AlarmEdits.Count);
        }

        [Fact]
        public void Reports_RefusesNoDeviceBadEmailSecuredPdfWithoutPasswordAndReversedRange()
        {
            f.Open("Reports");
            var vm = f.ViewModel<ReportsPageViewModel>();
            var count = f.Cloud.Reports.Count;
            // No device is chosen yet, so sending fails here first; each later step removes one
            // fault so the next check is reached.
            Assert.Contains(StringResources.SelectDeviceMessage, f.Do("tap Button_SendReport"));

            f.Do("tap DropDown_ReportDevices");
            f.Do("row DevicesList 0");
            f.Do("type EmailEntry not-an-email\\n");
            // Only the preset address is listed, so the malformed one was not added.
            Assert.Equal(new[] { "admin@bridara.example" }, vm.Emails.Select(e => e.EmailAddress));

            f.Do("tap PDFSecuredSelected");
            // A secured PDF needs a password, and none was entered.
            Assert.Contains(StringResources.PasswordEmpty, f.Do("tap Button_SendReport"));

            // Going back to a plain PDF drops the password rule, so only the date range can fail
            // next.
            f.Do("tap PDFSelected");
            f.Do("tap CustomDateSelected");
            f.Act(() =>
            {
                vm.StartDate = DateTime.Today;
                // The end falls two days before the start, so the range is reversed.
                vm.EndDate = DateTime.Today.AddDays(-2);
            });
            Assert.Contains(StringResources.InvalidRangeMessage, f.Do("tap Button_SendReport"));
            // None of the refused sends added a report.
            Assert.Equal(count, f.Cloud.Reports.Count);
        }

        [Fact]
        public void DeviceSettings_LimitBeyondModel_IsRefused()
        {
            // The limit comes from the device's own model, so the test follows whatever maximum
            // the seed data sets.
            var aisle = f.Cloud.Devices.First(d => d.Device.Name == "Warehouse aisle 3");
            var model = f.Cloud.Models.First(m => m.Id == aisle.Device.DeviceModelId);
            f.Open("Devices");
            f.Do("row List_Devices " + f.RowOf("List_Devices", aisle.Device.Name));
            f.Do("tap Settings");
            f.Do("tap switchButton");
            // The model maximum plus 20 lies past the allowed range; a maximum of 100 would give
            // 120.
            f.Do("type MaxEntry " + (model.ChannelSpecifications[0].Max + 20) + "\\n");
            var result = f.Do("tap switchButton");

            // The message is the resource text, a space, then the model maximum.
            Assert.Contains(StringResources.DeviceModelMax + " " + model.ChannelSpecifications[0].Max, result);
            // The stored sensor1 limit keeps its seeded value of 70.
            Assert.Equal(70, aisle.Settings.First(s => s.ChannelName == "sensor1").Max);
            // Cancelling leaves the settings editor so the shared app is not left mid-edit.
            f.Do("tap cancel");
        }

        [Fact]
        public void AddDevice_WrongKey_IsRefused()
        {
            var factory = AppFixture.FreeFactoryPair(f.Cloud, 22);
            f.Open("Devices");
            f.Do("tap Button_GoToAddDevice");
            f.Do("type Entry_DeviceSerialNumber " + factory.SerialNumber);
            // The key is replaced by the same number of X characters, so only its value is wrong,
            // not its length.
            f.Do("type Entry_DeviceKey " + new string('X', factory.DeviceKey.Length));
            f.Do("type Entry_DeviceName Dock door");
            var result = f.Do("tap Button_GoToAdditionalAddDeviceSettings");

            Assert.Contains(StringResources.AddDevice_SerialNumberDeviceKeyNotValidMessage, result);
            Assert.IsType<AddDevicePage>(f.Page);
            // The refused device was not added to the cloud.
            Assert.DoesNotContain(f.Cloud.Devices, d => d.Device.SerialNumber == factory.SerialNumber);
        }

        [Fact]
        public void Locations_MissingCityAndDeleteWithDevices_AreRefused()
        {
            f.Open("Locations");
            f.Do("tap Button_GoToAddNewLocation");
            f.Do("type locationName Depot Lübeck");
            f.Do("type address1 Kai 7");
            // Name and first address line are filled but city is not, so the city check is the one
            // that fails.
            Assert.Contains(StringResources.CityError, f.Do("tap switchButton"));
            Assert.DoesNotContain(f.Cloud.Locations, l => l.Name == "Depot Lübeck");

            f.Open("Locations");
            f.Do("row LocationList " + f.RowOf("LocationList", "Warehouse Hamburg"));
            var result = f.Do("tap delete", "1");
            // Even when the delete goes ahead, the server refuses because devices remain at this
            // location, and the app shows that reason.
            Assert.Contains("The location still has devices", result);
            // Only a value of false fails this check, so the location must not have been
            // deactivated.
            Assert.NotEqual(false, f.Cloud.Locations.First(l => l.Name == "Warehouse Hamburg").IsActive);
        }

        [Fact]
        public void Users_AddChecksNamesPasswordRulesEmailAndDeleteOfSelfIsRefused()
        {
            f.Open("Users");
            f.Do("tap Button_GoToAddUser");
            var users = f.Cloud.Users.Count;
            // An empty form fails on the first name before any other field is checked.
            Assert.Contains(StringResources.FirstNameError, f.Do("tap Button_Save"));

            f.Do("type Entry_FirstName Nina");
            f.Do("type Entry_LastName Neu");
            // Seven characters with a symbol but no digit, so the number rule fails.
            f.Do("type Entry_Password abcdef!");
            f.Do("type Entry_ConfirmPassword abcdef!");
            Assert.Contains(StringResources.PasswordNumberError, f.Do("tap Button_Save"));

            // This password has a digit but no longer matches the confirmation, so the match check
            // fires next.
            f.Do("type Entry_Password abc12!");
            Assert.Contains(StringResources.MatchingPassword, f.Do("tap Button_Save"));

            f.Do("type Entry_ConfirmPassword abc12!");
            f.Do("type Entry_Email nina@");
            Assert.Contains(StringResources.EmailFormatMessage, f.Do("tap Button_Save"));
            // None of the refused saves added a user.
            Assert.Equal(users, f.Cloud.Users.Count);

            f.Open("Users");
            // The signed-in admin is looked up so the test can try to delete its own account.
            var self = f.Cloud.Users.First(u => u.User.UserName == "admin").User;
            f.Do("row UsersList " + f.RowOf("UsersList", self.FirstName + " " + self.LastName));
            Assert.Contains("You cannot delete yourself.", f.Do("tap Button_Delete", "1"));
            // The refused self-delete left the account active.
            Assert.False(self.IsDeactivated);
        }
    }
}
