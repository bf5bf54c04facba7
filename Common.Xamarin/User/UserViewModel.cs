/*
 * Holds one account user for the user screens and converts it to and from the device cloud's
 * UserVm. UserViewModel raises PropertyChanged through BindableBase only for the names, email,
 * passwords and phone number; the other scalars and the two lists are plain properties that bound
 * controls are not told about. UserExtensions copies each property of UserViewModel one to one in
 * both directions, and maps the nested preferences and locations item by item through their own
 * ToViewModel and ToNetModel.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Xamarin.User.Location;
using Common.Xamarin.User.Preferences;
using Common.Xamarin.Utils;
using DeviceCloud.Domain;

namespace Common.Xamarin.User
{
    /// <summary>
    /// A user of the account (UserVm) as the user screens show and edit it.
    /// </summary>
    public class UserViewModel : BindableBase
    {
        /// <summary>
        /// Backing fields of the notifying properties; the shown code writes them only through
        /// SetProperty, so assigning one directly would skip PropertyChanged.
        /// </summary>
        private string _firstName;
        private string _lastName;
        private string _email;
        private string _password;
        private string _confirmPassword;
        private string _phoneNumber;

        /// <summary>
        /// These setters raise no PropertyChanged, so a control bound to one of them does not
        /// update when it changes after binding.
        /// </summary>
        public long Id { get; set; }
        public long AccountId { get; set; }
        public string Username { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsSmsEnabled { get; set; }
        public bool IsEmailEnabled { get; set; }
        public bool IsPushEnabled { get; set; }
        public string CountryCode { get; set; }

        public string FirstName
        {
            get => _firstName;
            set
            {
                // SetProperty returns true only when the value differs, so FullName is announced
                // only on a real change. Example: with LastName "Lee", setting FirstName from null
                // to "Ann" raises FirstName, then FullName, which now reads "Ann Lee"; setting
                // "Ann" again raises neither.
                if (SetProperty(ref _firstName, value))
                {
                    RaisePropertyChanged(nameof(FullName));
                }
            }
        }

        public string LastName
        {
            get => _lastName;
            set
            {
                if (SetProperty(ref _lastName, value))
                {
                    RaisePropertyChanged(nameof(FullName));
                }
            }
        }

        /// <summary>
        /// First and last name with one space between; a missing part is left out.
        /// </summary>
        public string FullName => string.Join(" ", new[] { FirstName, LastName }.Where(part => !string.IsNullOrWhiteSpace(part)));

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value);
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetProperty(ref _phoneNumber, value);
        }

        public AccountVm Account { get; set; }

        /// <summary>
        /// Plain lists: adding or removing items raises no change notice, and neither does
        /// replacing the list.
        /// </summary>
        public List<UserPreferenceViewModel> UserPreferences { get; set; }

        public List<LocationViewModel> UserLocations { get; set; }
    }

    public static class UserExtensions
    {
        /// <summary>
        /// Missing preference or location lists stay missing.
        /// </summary>
        public static UserViewModel ToViewModel(this UserVm user)
        {
            // A null user throws NullReferenceException here, since user.Id is read directly. The
            // notifying setters run during this initializer, but the new object has no subscribers
            // yet, so nothing hears those events.
            return new UserViewModel
            {
                Id = user.Id,
                AccountId = user.AccountId,
                Username = user.UserName,
                IsAdmin = user.IsAdmin,
                IsSmsEnabled = user.IsSMSEnabled,
                IsEmailEnabled = user.IsEmailEnabled,
                IsPushEnabled = user.IsPushEnabled,
                CountryCode = user.CountryCode,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Email = user.Email,
                Password = user.Password,
                ConfirmPassword = user.ConfirmPassword,
                PhoneNumber = user.PhoneNumber,
                Account = user.Account,
                UserPreferences = user.UserPreferences?.Select(preference => preference.ToViewModel()).ToList(),
                UserLocations = user.UserLocations?.Select(location => location.ToViewModel()).ToList()
            };
        }

        /// <summary>
        /// The inverse of ToViewModel: Username goes back to UserName and IsSmsEnabled to
        /// IsSMSEnabled. A null UserPreferences or UserLocations stays null, and an empty one
        /// becomes a new empty list.
        /// </summary>
        public static UserVm ToNetModel(this UserViewModel user)
        {
            return new UserVm
            {
                Id = user.Id,
                AccountId = user.AccountId,
                UserName = user.Username,
                IsAdmin = user.IsAdmin,
                IsSMSEnabled = user.IsSmsEnabled,
                IsEmailEnabled = user.IsEmailEnabled,
                IsPushEnabled = user.IsPushEnabled,
                CountryCode = user.CountryCode,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Email = user.Email,
                Password = user.Password,
                ConfirmPassword = user.ConfirmPassword,
                PhoneNumber = user.PhoneNumber,
                Account = user.Account,
                UserPreferences = user.UserPreferences?.Select(preference => preference.ToNetModel()).ToList(),
                UserLocations = user.UserLocations?.Select(location => location.ToNetModel()).ToList()
            };
        }
    }
}
