/*
 * Runs the add-or-edit user page: it loads a user, copies that user's flags and preferences into
 * bindable properties, checks the input, writes the values back and sends the user to the user
 * service. Navigation calls OnNavigatedTo, which runs Initialize, then LoadUser, then
 * GetLocations. Saving runs ValidateFields, then SetFields, then AddNewUser or EditUser, and
 * finally pops the page. SelectedUser is the shared state. Several setters write straight into it,
 * so it is given a placeholder instance in the constructor before any binding can touch it. A
 * country list read from an embedded JSON resource feeds both the dial-code action sheet and the
 * phone display mask.
 */
using System;
using System.Linq;
using System.Reflection;
using BridaRa.Helper;
using BridaRa.Services;
using BridaRa.Views;
using Common.Xamarin.User.Location;
using System.Collections.Generic;
using Xamarin.Forms;
using Acr.UserDialogs;
using Common.Xamarin.User;
using System.Threading.Tasks;
using Common.Xamarin.User.Preferences;
using DeviceCloud.Domain;
using Newtonsoft.Json;
using BridaRa.Models;
using Common.Xamarin.UserDialogs;
using Common.Xamarin.Utils;

namespace BridaRa.ViewModels
{
    public class AddEditUserPageViewModel : BaseViewModel, IRefreshData
    {
        private readonly Services.IAuthenticationService _authenticationService;
        private readonly NavigationService _navigationService;
        private readonly IDataService _dataService;
        private readonly IUserService _userService;
        private readonly IUserDialogs _userDialogService;
        /// <summary>
        /// For admins this holds every valid location of the account. For non-admins it is the same
        /// list object as _userLocations, so SelectLocation can only toggle the user's own
        /// locations.
        /// </summary>
        private List<LocationItem> _allLocations;
        private List<LocationItem> _userLocations;


        /// <summary>
        /// The user passed to the constructor. Only its Account and Id are read, and Initialize
        /// sets its Id to -1 when Account is null to mark a new user.
        /// </summary>
        private UserViewModel CurrentUser;


        private string _userPermission;
        private string _userFullName;
        private string _selectedItem;
        private UserViewModel _selectedUser;
        private List<Country> _countriesList;
        private List<string> _countriesListNames;
        /// <summary>
        /// Serves only change notification, because the DialCode getter reads
        /// SelectedUser.CountryCode instead of this field.
        /// </summary>
        private string _dialCode;
        /// <summary>
        /// Serves only change notification, because the PhoneNumber getter always derives its value
        /// from SelectedUser.PhoneNumber.
        /// </summary>
        private string phoneNumber;

        public List<Country> CountriesList
        {
            get => _countriesList;
            set => SetProperty(ref _countriesList, value);
        }

        public List<string> CountriesListNames
        {
            get => _countriesListNames;
            set => SetProperty(ref _countriesListNames, value);
        }

        /// <summary>
        /// The setter writes SelectedUser.CountryCode before notifying, so SelectedUser must
        /// already be the final user object when this is assigned.
        /// </summary>
        public string DialCode
        {
            get => SelectedUser?.CountryCode;
            set
            {
                SelectedUser.CountryCode = value;
                SetProperty(ref _dialCode, value);
            }
        }

        public string PhoneNumber
        {
            // Shows the number through the selected country's mask when it has exactly 10 digits.
            // Otherwise, or on any exception, it returns the stored string unchanged.
            get
            {
                try
                {
                    // Remove all non-numeric characters

                    bool isValid = System.Text.RegularExpressions.Regex.Replace(SelectedUser.PhoneNumber, @"\D", "").Length == 10;
                    if (isValid)
                    {
                        // Reading the property can therefore write "+1" into
                        // SelectedUser.CountryCode as a side effect.
                        if (DialCode == null)
                        {
                            DialCode = "+1";
                        }
                        // If no country has this dial code, FirstOrDefault yields null and the
                        // member access throws. The catch below then returns the raw number.
                        var mask = CountriesList.FirstOrDefault(x => x.dial_code == DialCode).mask;
                        // A stored "5551234567" converts to a long and is formatted with the mask.
                        // A stored "555-123-4567" also counts 10 digits, but Convert.ToInt64
                        // throws on it, so it falls through to the catch.
                        var phone = Convert.ToInt64(SelectedUser.PhoneNumber);
                        return phone.ToString(mask);
                    }

                    return SelectedUser.PhoneNumber;
                }
                catch (Exception)
                {
                    // Uses null-conditional access so that a null SelectedUser yields null instead
                    // of a second exception.
                    return SelectedUser?.PhoneNumber;
                }
            }
            set
            {
                // Stores exactly what the caller passes, which includes a masked string read back
                // from the getter.
                SelectedUser.PhoneNumber = value;
                SetProperty(ref phoneNumber, value);
            }
        }

        public string SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public UserViewModel SelectedUser
        {
            get => _selectedUser;
            set => SetProperty(ref _selectedUser, value);
        }

        public string UserFullName
        {
            get => _userFullName;
            set => SetProperty(ref _userFullName, value);
        }

        private bool _isSmsAdded;
        private bool _isAdminCheckboxVisible;

        public bool IsSmsAdded
        {
            get => _isSmsAdded;
            set => SetProperty(ref _isSmsAdded, value);
        }

        private List<LocationItem> _locationItems;
        public List<LocationItem> LocationItems
        {
            get => _locationItems;
            set => SetProperty(ref _locationItems, value);
        }

        private string _locationLabel;
        public string LocationLabel
        {
            get => _locationLabel;
            set => SetProperty(ref _locationLabel, value);
        }

        private bool _isAdmin;
        public bool IsAdmin
        {
            get => _isAdmin;
            set => SetProperty(ref _isAdmin, value);
        }

        public bool IsAdminCheckboxVisible
        {
            get => _isAdminCheckboxVisible;
            set => SetProperty(ref _isAdminCheckboxVisible, value);
        }

        private bool _isDeleteVisible;
        public bool IsDeleteVisible
        {
            get => _isDeleteVisible;
            set => SetProperty(ref _isDeleteVisible, value);
        }

        private bool _emailSelected;
        public bool EmailSelected
        {
            get => _emailSelected;
            set
            {
                SetProperty(ref _emailSelected, value);
                // Writes straight through to SelectedUser, so toggling the checkbox changes the
                // user object before SetFields runs.
                SelectedUser.IsEmailEnabled = value;
            }
        }

        private bool _pushSelected;
        public bool PushSelected
        {
            get => _pushSelected;
            set
            {
                SetProperty(ref _pushSelected, value);
                SelectedUser.IsPushEnabled = value;
            }
        }

        private bool _smsSelected;
        public bool SmsSelected
        {
            get => _smsSelected;
            set
            {
                SetProperty(ref _smsSelected, value);
                SelectedUser.IsSmsEnabled = value;
            }
        }

        /// <summary>
        /// These unit flags act as radio choices. LoadUser sets them from the user's preferences,
        /// and SetFields reads them to build or update those preferences.
        /// </summary>
        private bool _fahrenheitSelected;
        public bool FahrenheitSelected
        {
            get => _fahrenheitSelected;
            set => SetProperty(ref _fahrenheitSelected, value);
        }

        private bool _celsiusSelected;
        public bool CelsiusSelected
        {
            get => _celsiusSelected;
            set => SetProperty(ref _celsiusSelected, value);
        }

        private bool _millibarsSelected;
        public bool MillibarsSelected
        {
            get => _millibarsSelected;
            set => SetProperty(ref _millibarsSelected, value);
        }

        private bool _inchesMercurySelected;
        public bool InchesMercurySelected
        {
            get => _inchesMercurySelected;
            set => SetProperty(ref _inchesMercurySelected, value);
        }

        private bool _millimetersMercurySelected;
        public bool MillimetersMercurySelected
        {
            get => _millimetersMercurySelected;
            set => SetProperty(ref _millimetersMercurySelected, value);
        }

        public AddEditUserPageViewModel(Services.IAuthenticationService authenticationService, NavigationService navigationService, IUserService usrService, IUserDialogs userDialogService, IDataService dataService, UserViewModel userViewModel = null)
        {
            _authenticationService = authenticationService;

            CurrentUser = userViewModel;

            _navigationService = navigationService;
            // A placeholder so that bindings and write-through setters have an object before
            // LoadUser replaces it.
            SelectedUser = new UserViewModel();

            _dataService = dataService;
            _userService = usrService;
            _userDialogService = userDialogService;

            // HandleCountryCode runs the same validate-and-save path as EditSaveCommand.
            HandleCountryCode = new Command(DoAddOrEditUser);
            EditSaveCommand = new Command(DoAddOrEditUser);
            LocationSelected = new Command<LocationItem>(SelectLocation);
            CancelCommand = new Command(Cancel);
            DeleteCommand = new Command(Delete);
            RefreshCommand = new Command(DoRefresh);

            ShowCountriesListCommand = new Command(DoShowCountriesList);
        }
        public Command HandleCountryCode { get; }
        public Command EditSaveCommand { get; }
        public Command<LocationItem> LocationSelected { get; }
        public Command DeleteCommand { get; }
        public Command CancelCommand { get; }
        public Command RefreshCommand { get; }
        public Command ShowCountriesListCommand { get; }

        private void DoShowCountriesList()
        {
            // Builds an action sheet with one entry per loaded country. Picking an entry sets
            // DialCode, and cancelling leaves it as it was.
            ActionSheetConfig config = new ActionSheetConfig()
            {
                Title = "Select a country"
            };

            foreach (var country in CountriesList)
            {

                // Each entry captures its own dial code, such as "+44", through CountryCodeSelected.
                config.Add(country.name, CountryCodeSelected(country.dial_code), null);
            }
            config.SetCancel("Cancel");

            _userDialogService.ActionSheet(config);


        }

        /// <summary>
        /// Returns a closure bound to one dial code. Invoking it goes through the DialCode setter,
        /// which updates SelectedUser.CountryCode.
        /// </summary>
        private Action CountryCodeSelected(string dialCode)
        {
            return () => { DialCode = dialCode; };
        }

        /// <summary>
        /// The method is async void, so any exception escaping Initialize is not returned to the
        /// caller.
        /// </summary>
        public override async void OnNavigatedTo()
        {
            base.OnNavigatedTo();

            await Initialize();
        }

        private async Task Initialize()
        {
            IsBusy = true;

            // A user without an Account is treated as new. Id -1 is the value LoadUser and
            // IsDeleteVisible check for.
            if (CurrentUser.Account == null)
            {
                CurrentUser.Id = -1;
            }

            // The whole load runs behind a blocking loading indicator.
            await _userDialogService.HandleRequestsAsync(RequestLoadingIndicator.Block, async () =>
            {
                await LoadUser(CurrentUser.Id);
            });

            IsBusy = false;
        }

        private async Task LoadUser(long id)
        {
            // The embedded country list is read and parsed again on every load, before PhoneNumber
            // needs it for the mask.
            var countriesJsonString = ResourceLoader.GetEmbeddedResourceString(typeof(ResourceLoader).GetTypeInfo().Assembly, "countriesCodes.json");   // *reads in the entire file at once.

            CountriesList = JsonConvert.DeserializeObject<List<Country>>(countriesJsonString);

            // Only admins see the admin checkbox, may load other users or may create new ones.
            IsAdminCheckboxVisible = _authenticationService.LoggedInUser.IsAdmin;
            if (_authenticationService.LoggedInUser.IsAdmin)
            {
                // A new user starts inside the logged-in admin's account.
                if (id == -1)
                {
                    SelectedUser = new UserViewModel
                    {
                        Account = _authenticationService.LoggedInUser.Account,
                        AccountId = _authenticationService.LoggedInUser.AccountId,
                    };
                    // Set default country code to US
                    DialCode = "+1";
                }
                else
                {
                    // This extra loading dialog is disposed as soon as GetUser returns.
                    using (var uds = UserDialogs.Instance.Loading(null, null, null, true))
                    {
                        SelectedUser = await _userService.GetUser(id);
                    }

                    // The placeholder password makes ValidateFields skip the complexity checks,
                    // and SetFields turns it into null before saving.
                    SelectedUser.Password = StringResources.CensoredPassword;
                    SelectedUser.ConfirmPassword = StringResources.CensoredPassword;

                    DialCode = SelectedUser.CountryCode;
                }
            }
            else
            {
                // Non-admins can only edit their own record, whatever id was requested.
                SelectedUser = _authenticationService.LoggedInUser;

                SelectedUser.Password = StringResources.CensoredPassword;
                SelectedUser.ConfirmPassword = StringResources.CensoredPassword;

                DialCode = SelectedUser.CountryCode;
            }

            // The delete button shows only for an existing user. It also needs either an admin
            // whose account service level is not Core, or the user viewing their own record. For
            // example, a non-admin opening their own record sees it, while an admin on a Core
            // account opening someone else's record does not.
            IsDeleteVisible = (id != -1) &&
                                (
                                 (_authenticationService.LoggedInUser.IsAdmin &&
                                 _authenticationService.LoggedInUser.Account.ServiceLevel != DeviceCloud.Domain.ServiceLevel.Core)
                                 || (SelectedUser.Id == _authenticationService.LoggedInUser.Id)
                                );

            // These assignments run after SelectedUser is final, because the Email, Push and Sms
            // setters write back into it.
            IsAdmin = SelectedUser.IsAdmin;
            EmailSelected = SelectedUser.IsEmailEnabled;
            PushSelected = SelectedUser.IsPushEnabled;
            SmsSelected = SelectedUser.IsSmsEnabled;
            UserFullName = SelectedUser.FullName;
            // Reading through the masked getter and writing back stores the masked form in
            // SelectedUser.PhoneNumber.
            PhoneNumber = SelectedUser.PhoneNumber;
            FahrenheitSelected = GetUoM() == UnitOfMeasure.Fahrenheit;
            CelsiusSelected = GetUoM() == UnitOfMeasure.Celsius;
            MillibarsSelected = GetPressureUoM() == PressureUnitOfMeasure.Millibars;
            InchesMercurySelected = GetPressureUoM() == PressureUnitOfMeasure.InchesMercury;
            MillimetersMercurySelected = GetPressureUoM() == PressureUnitOfMeasure.MillimetersMercury;
            // Leaves IsSmsAdded unchanged when the user has no Account.
            if (SelectedUser.Account?.IsSMSEnabled != null)
            {
                IsSmsAdded = SelectedUser.Account.IsSMSEnabled;
            }

            // Locations load last, because GetUserLocations reads SelectedUser.UserLocations.
            await GetLocations();
        }

        /// <summary>
        /// Takes the first preference whose DataTypeName is the temperature name. It falls back to
        /// Celsius only when the list is null or empty.
        /// </summary>
        private UnitOfMeasure GetUoM()
        {
            var prefs = SelectedUser.UserPreferences;
            if (prefs?.Count > 0)
            {
                var uomPref = prefs.FirstOrDefault(arg => arg.DataTypeName == StringResources.Temperature);
                return uomPref.GetUomEnum();
            }

            return UnitOfMeasure.Celsius;
        }

        /// <summary>
        /// Works like GetUoM for the pressure preference, with Millibars as the fallback when there
        /// are no preferences at all.
        /// </summary>
        private PressureUnitOfMeasure GetPressureUoM()
        {
            var prefs = SelectedUser.UserPreferences;
            if (prefs?.Count > 0)
            {
                var uomPref = prefs.FirstOrDefault(arg => arg.DataTypeName == StringResources.Pressure);
                return uomPref.GetPressureUomEnum();
            }

            return PressureUnitOfMeasure.Millibars;
        }

        /// <summary>
        /// This is async void and bound to commands. Validation alerts appear before the busy flag
        /// is set, so a failing check never shows the indicator.
        /// </summary>
        private async void DoAddOrEditUser()
        {

            if (!ValidateFields())
            {
                return;
            }

            IsBusy = true;

            await _userDialogService.HandleRequestsAsync(RequestLoadingIndicator.Block, async () =>
            {
                // SetFields runs inside the indicator. It changes SelectedUser just before the
                // request is sent.
                SetFields();
                // An Id of 0 takes the add path. Any other Id, including -1, edits the existing
                // user.
                if (SelectedUser.Id == 0)
                {
                    await _userService.AddNewUser(SelectedUser);
                }
                else
                {
                    await _userService.EditUser(SelectedUser);

                    // If we're editing the current user, update our token
                    if (_authenticationService.LoggedInUser.Id == SelectedUser.Id)
                    {
                        // When the logged-in user edits themselves, the stored logged-in user and
                        // the device models are refreshed. Values that depend on the user, such as
                        // units, then take effect.
                        await _authenticationService.UpdateLoggedInUserAsync();
                        await _dataService.UpdateDeviceModelsAsync();
                    }
                }

                // Tells the users list page to reload when it reappears.
                RefreshHelpers.NeedToRefreshUsersList = true;
                await _navigationService.PopAsync();
            });
            IsBusy = false;
        }

        private void SetFields()
        {
            // Writing PhoneNumber to itself runs the getter, so the number is saved in its masked
            // form when the mask applies.
            SelectedUser.PhoneNumber = PhoneNumber;
            SelectedUser.CountryCode = DialCode;

            SelectedUser.IsAdmin = IsAdmin;
            SelectedUser.IsEmailEnabled = EmailSelected;
            SelectedUser.IsPushEnabled = PushSelected;
            SelectedUser.IsSmsEnabled = SmsSelected;

            // LocationItems must already be filled by GetLocations. Only the entries marked
            // Selected become the user's locations.
            SelectedUser.UserLocations = LocationItems.Where(x => x.Selected).Select(l => l.Location).ToList();

            // Primitive check here for censored password since we can't send the plaintext password back
            if (SelectedUser.Password == StringResources.CensoredPassword)
            {
                SelectedUser.Password = null;
                SelectedUser.ConfirmPassword = null;
            }

            var prefs = SelectedUser.UserPreferences;

            // With no existing preferences a complete default set is built. Temperature is Celsius
            // when chosen and otherwise Fahrenheit. Pressure is Millibars, then Inches Mercury,
            // and otherwise Millimeters Mercury. Humidity and two carbon dioxide entries are
            // always added. Each entry's Id equals its UomId.
            if (prefs == null)
            {
                prefs = new List<UserPreferenceViewModel>();
                if (CelsiusSelected)
                {
                    prefs.Add(new UserPreferenceViewModel
                    {
                        Id = 6,
                        DataTypeName = StringResources.Temperature,
                        UnitName = "Celsius",
                        UnitLabel = "C",
                        UserId = SelectedUser.Id,
                        UomId = 6
                    });
                }
                else
                {
                    prefs.Add(new UserPreferenceViewModel
                    {
                        Id = 7,
                        DataTypeName = StringResources.Temperature,
                        UnitName = "Fahrenheit",
                        UnitLabel = "F",
                        UserId = SelectedUser.Id,
                        UomId = 7
                    });
                }

                if (MillibarsSelected)
                {
                    prefs.Add(new UserPreferenceViewModel {
                        Id = 11,
                        DataTypeName = StringResources.Pressure,
                        UnitName = "Millibars",
                        UnitLabel = "mb",
                        UserId = SelectedUser.Id,
                        UomId = 11
                    });
                }
                else if (InchesMercurySelected)
                {
                    prefs.Add(new UserPreferenceViewModel
                    {
                        Id = 12,
                        DataTypeName = StringResources.Pressure,
                        UnitName = "Inches Mercury",
                        UnitLabel = "inHg",
                        UserId = SelectedUser.Id,
                        UomId = 12
                    });
                }
                else
                {
                    prefs.Add(new UserPreferenceViewModel
                    {
                        Id = 13,
                        DataTypeName = StringResources.Pressure,
                        UnitName = "Millimeters Mercury",
                        UnitLabel = "mmHg",
                        UserId = SelectedUser.Id,
                        UomId = 13
                    });
                }
                prefs.Add(new UserPreferenceViewModel {Id = 8, DataTypeName = StringResources.Humidity, UnitName = "RH %", UnitLabel = "%", UserId = SelectedUser.Id, UomId = 8});
                prefs.Add(new UserPreferenceViewModel {Id = 17, DataTypeName = "Carbon Dioxide", UnitName = "PPM CO₂", UnitLabel = "ppm", UserId = SelectedUser.Id, UomId = 17});
                prefs.Add(new UserPreferenceViewModel {Id = 18, DataTypeName = "Carbon Dioxide - %CO₂", UnitName = "%CO₂", UnitLabel = "%CO₂", UserId = SelectedUser.Id, UomId = 18});
            }
            else
            {
                // With existing preferences, only the first temperature entry and the first
                // pressure entry are changed in place. Temperature falls back to Celsius here when
                // Fahrenheit isn't chosen.
                if (this.FahrenheitSelected)
                {
                    var temperaturePref = prefs.FirstOrDefault(arg => arg.DataTypeName == StringResources.Temperature);
                    temperaturePref.UpdateUom(UnitOfMeasure.Fahrenheit);
                }
                else
                {
                    var temperaturePref = prefs.FirstOrDefault(arg => arg.DataTypeName == StringResources.Temperature);
                    temperaturePref.UpdateUom(UnitOfMeasure.Celsius);
                }

                // Pressure is chosen in order: Millibars, then Inches Mercury, and otherwise
                // Millimeters Mercury.
                if (this.MillibarsSelected)
                {
                    var pressurePref = prefs.FirstOrDefault(arg => arg.DataTypeName == StringResources.Pressure);
                    pressurePref.UpdateUom(PressureUnitOfMeasure.Millibars);
                }
                else if (this.InchesMercurySelected)
                {
                    var pressurePref = prefs.FirstOrDefault(arg => arg.DataTypeName == StringResources.Pressure);
                    pressurePref.UpdateUom(PressureUnitOfMeasure.InchesMercury);
                }
                else
                {
                    var pressurePref = prefs.FirstOrDefault(arg => arg.DataTypeName == StringResources.Pressure);
                    pressurePref.UpdateUom(PressureUnitOfMeasure.MillimetersMercury);
                }
            }

            // The assignment covers both branches: it attaches a newly built list or keeps the
            // updated existing one.
            SelectedUser.UserPreferences = prefs;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which shows one alert. Alerts
        /// are not awaited, so the method returns at once.
        /// </summary>
        private bool ValidateFields()
        {
            if (string.IsNullOrEmpty(SelectedUser.FirstName))
            {
                _userDialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.FirstNameError, "OK");
                return false;
            }

            if (string.IsNullOrEmpty(SelectedUser.LastName))
            {
                _userDialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.LastNameError, "OK");
                return false;
            }

            // Only emptiness is checked for the placeholder. Every later password rule applies
            // only to a password that is not the placeholder.
            if (string.IsNullOrEmpty(SelectedUser.Password))
            {
                _userDialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.PasswordError, "OK");
                return false;
            }

            if (SelectedUser.Password != StringResources.CensoredPassword && string.IsNullOrEmpty(SelectedUser.ConfirmPassword))
            {
                _userDialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.ConfirmError, "OK");
                return false;
            }

            // Requires at least 6 characters. For example, "ab1!" is rejected here before the
            // digit, special character and letter checks run.
            if (SelectedUser.Password != StringResources.CensoredPassword && SelectedUser.Password.Length < 6)
            {
                _userDialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.PasswordLengthError, "OK");
                return false;
            }

            if (SelectedUser.Password != StringResources.CensoredPassword && !SelectedUser.Password.ToCharArray().Any(char.IsNumber))
            {
                _userDialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.PasswordNumberError, "OK");
                return false;
            }

            // Only the characters in this list count as special. For example, "abc123;" fails
            // because ';' is not in it.
            var specials = @"!@#$%^&*(){}[]-_=+`~,<.>?".ToCharArray().ToList();
            if (SelectedUser.Password != StringResources.CensoredPassword && !SelectedUser.Password.ToCharArray().Any(x => specials.Contains(x)))
            {
                _userDialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.PasswordSpecialCharError, "OK");
                return false;
            }

            if (SelectedUser.Password != StringResources.CensoredPassword && !SelectedUser.Password.ToCharArray().Any(char.IsLetter))
            {
                _userDialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.PasswordLetterError, "OK");
                return false;
            }

            // Once every rule passes, the password and its confirmation must still match exactly.
            if (SelectedUser.Password != StringResources.CensoredPassword && SelectedUser.Password != SelectedUser.ConfirmPassword)
            {
                _userDialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.MatchingPassword, "OK");
                return false;
            }

            // An email is required and must pass Validation.IsEmailValid.
            if (string.IsNullOrEmpty(SelectedUser.Email))
            {
                _userDialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.EmailError, "OK");
                return false;
            }
            else if (!Validation.IsEmailValid(SelectedUser.Email, true))
            {
                _userDialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.EmailFormatMessage, "OK");
                return false;
            }

            // The 10-digit phone rule applies only to "+1", "+44" or no country code, and other
            // codes skip it. For example, "(555) 123-4567" strips to 10 digits and passes, while a
            // null number becomes "" and fails.
            if (SelectedUser.CountryCode == "+1" || SelectedUser.CountryCode == "+44" || SelectedUser.CountryCode == null)
            {
                // Remove all non-numeric characters
                var cleanedNumber = System.Text.RegularExpressions.Regex.Replace(SelectedUser.PhoneNumber ?? "", @"\D", "");
                bool isValid = cleanedNumber.Length == 10;
                if (!isValid)
                {
                    _userDialogService.AlertAsync(StringResources.GeneralErrorTitle, StringResources.PhoneFormatMessage, "OK");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Both lists are rebuilt on every call. User locations load first because GetAllLocations
        /// reads them to mark selections.
        /// </summary>
        private async Task GetLocations()
        {
            _allLocations = new List<LocationItem>();
            _userLocations = new List<LocationItem>();
            GetUserLocations();
            if (_authenticationService.LoggedInUser.IsAdmin)
            {
                await GetAllLocations();
            }
            else
            {
                // For non-admins both fields point to one list, so the selection check in
                // SelectLocation matches only their own locations.
                _allLocations = _userLocations;
            }

            // Admins choose from every account location. Non-admins see only their current ones,
            // all of them pre-selected.
            LocationItems = _authenticationService.LoggedInUser.IsAdmin ? _allLocations : _userLocations;
            NameLocations();
        }

        private async Task GetAllLocations()
        {
            var allLoc = await _dataService.GetAllLocations();
            // Without the account's list the user's own locations stand, so a save keeps them.
            if (allLoc == null) { _allLocations = _userLocations; return; }
            foreach (var location in allLoc)
            {
                // Skips entries with a non-positive Id or an empty name.
                if (location.Id > 0 && !string.IsNullOrEmpty(location.Name))
                {
                    // An account location starts selected only when exactly one of the user's
                    // entries has its Id. For example, if the user's list holds Id 4 once,
                    // location 4 is ticked.
                    var l = new LocationItem
                    {
                        Name = location.Name,
                        Location = location,
                        Selected = _userLocations.Count(x => x.Location.Id == location.Id) == 1,
                    };
                    _allLocations.Add(l);
                }
            }
        }

        /// <summary>
        /// Turns the user's stored locations into pre-selected items, keeping only those with a
        /// positive Id and a name. A null list leaves the items empty.
        /// </summary>
        private void GetUserLocations()
        {
            try
            {
                var uloc = SelectedUser.UserLocations;
                if (uloc == null) return;
                foreach (var userLocation in uloc)
                {
                    if (userLocation.Id > 0 && !string.IsNullOrEmpty(userLocation.Name))
                    {
                        var l = new LocationItem
                        {
                            Name = userLocation.Name,
                            Selected = true,
                            Location = userLocation
                        };
                        _userLocations.Add(l);
                    }
                }
            }
            catch (Exception)
            {
                // If an exception occurs while reading, an alert is shown and the items already
                // added stay in the list.
                _userDialogService.AlertAsync(StringResources.RetrieveDataErrorTitle, StringResources.TryAgain, "OK");
            }

        }

        /// <summary>
        /// Updates the label with how many items are selected, using 0 when there are none.
        /// </summary>
        private void NameLocations()
        {
            if (LocationItems == null)
            {
                LocationLabel = string.Format(StringResources.LocationCount, 0);
                return;
            }
            var count = LocationItems.Count(x => x.Selected);
            LocationLabel = string.Format(StringResources.LocationCount, count);
        }

        /// <summary>
        /// Toggles the tapped item only if a location with the same Id is in _allLocations, then
        /// recounts the label either way.
        /// </summary>
        private void SelectLocation(LocationItem l)
        {
            if (_allLocations.FirstOrDefault(x => x.Location.Id == l.Location.Id) != null)
            {
                l.Selected = !l.Selected;
            }

            NameLocations();
        }

        private void Cancel()
        {
            // The pop is started without awaiting it.
            _navigationService.PopAsync();
        }

        /// <summary>
        /// Asks for confirmation first. Answering No does nothing and never sets IsBusy.
        /// </summary>
        private async void Delete()
        {
            var del = await _userDialogService.ConfirmAsync(StringResources.DeleteMessage, StringResources.DeleteTitle, StringResources.Yes, StringResources.No);
            if (del)
            {
                IsBusy = true;

                await _userDialogService.HandleRequestsAsync(RequestLoadingIndicator.Block, async () =>
                {
                    // After the delete succeeds, deleting yourself logs you out, while deleting
                    // another user flags the list for refresh and pops the page.
                    await _userService.DeleteUser(SelectedUser.Id);

                    // Didn't necessarily delete our logged-in user
                    if (SelectedUser.Id == _authenticationService.LoggedInUser.Id)
                    {
                        await _navigationService.LogoutAsync();
                    }
                    else
                    {
                        RefreshHelpers.NeedToRefreshUsersList = true;
                        await _navigationService.PopAsync();
                    }
                });
                IsBusy = false;
            }
        }

        private void DoRefresh()
        {
        }

        /// <summary>
        /// Pops the page without awaiting it, in the same way as Cancel.
        /// </summary>
        public void Close()
        {
            _navigationService.PopAsync();
        }

        #region Nested type: IRefreshData

        /// <summary>
        /// The explicit interface member forwards to the base view model's IsBusy, so both names
        /// share one value.
        /// </summary>
        bool IRefreshData.IsBusy
        {
            get => IsBusy;
            set => IsBusy = value;
        }


        #endregion
    }
}
