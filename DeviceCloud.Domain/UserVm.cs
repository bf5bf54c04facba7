/*
 * Carries a user's account link, contact details, notification switches, password fields,
 * preferences, locations and device registrations. DataAnnotations attributes drive validation and
 * display names, while the comparison attributes choose how each member is treated when changes
 * are logged.
 */
using DeviceCloud.Domain.Attributes;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain
{
    /// <summary>
    /// User POCO that contains Setings properties. 
    /// </summary>
    /// <remarks>Provides common front middle and back end contract to cloud services.</remarks>
    public class UserVm : ViewModelBase 
    {
        public long AccountId { get; set; }
        [Display(Name = "Email"), EmailAddress]
        public string Email { get; set; }
        [Display(Name = "Is Admin?")]
        public bool IsAdmin { get; set; }
        [Display(Name = "Username")]
        public string UserName { get; set; }
        [Display(Name = "SMS")]
        public bool IsSMSEnabled { get; set; }
        [Display(Name = "Email Notifications? ")]
        public bool IsEmailEnabled { get; set; }
        [Display(Name = "Push")]
        public bool IsPushEnabled { get; set; }
        [Display(Name = "First Name")]
        public string FirstName { get; set; }
        [Display(Name = "Last Name")]
        public string LastName { get; set; }

        /// <summary>
        /// Masked marks the value as sensitive. StringLength fills {0} with the display name and
        /// {2} with the minimum, giving "The Password must be at least 6 characters long."; a null
        /// value passes this check.
        /// </summary>
        [DataType(DataType.Password), Display(Name = "Password"), Masked]
        [StringLength(100, ErrorMessage = "The {0} must be at least {2} characters long.", MinimumLength = 6)]
        public string Password { get; set; }
        [StringLength(10, ErrorMessage = "Country Code may be no longer than 10 characters.")]
        [Display(Name = "Country Code")]
        public string CountryCode { get; set; }
        [Display(Name = "Phone Number")]
        public string PhoneNumber { get; set; }
        [Display(Name = "Country")]
        public string Country { get; set; }
        [DataType(DataType.Password)]
        [Display(Name = "Confirm password"), Masked]
        [Compare("Password", ErrorMessage = "The password and confirmation password do not match.")]
        public string ConfirmPassword { get; set; }
        [Skippable]
        public string PasswordHash { get; set; }

        #region Comparable fields
        /// <summary>
        /// Required fails only on null, so an empty list passes. Items are compared by id with
        /// one-to-one matching.
        /// </summary>
        [Required, IdComparable, OneToOneComparable]
        public List<UserPreferenceVm> UserPreferences { get; set; }
        [ComparableSubmodel]
        public AccountVm Account { get; set; }

        [Skippable]
        public List<string> UserRoles { get; set; }
        public bool IsDeactivated { get; set; }
        /// <summary>
        /// Compared by id only, without the one-to-one matching used for preferences and device
        /// registrations.
        /// </summary>
        [IdComparable]
        public List<LocationVm> UserLocations { get; set; }
        [IdComparable, OneToOneComparable]
        public List<UserDeviceRegistrationVm> UserDeviceRegistrations { get; set; }
        #endregion

    }
}
