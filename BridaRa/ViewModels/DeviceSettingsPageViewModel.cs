/*
 * Backs a page that shows one device's channel limits, name, location, predecessor, altitude,
 * logging interval and time zone. It shows the edit button only to admins and lets the user edit
 * and save these values or deactivate the device. The constructor starts GetInfo, which loads
 * locations, then the device's latest readings and predecessor candidates, and finally hands the
 * device to PopulateFields on the main thread to fill the bound properties. HandleEditCommand
 * switches between read-only and edit mode; saving checks the inputs against the device model's
 * channel specifications, copies the fields back onto Device and sends it to the data service. A
 * backup of the channel settings, taken after each load, is what Cancel restores, and the shared
 * IsBusy flag stops a second load or save from starting while one runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.Xamarin.Device;
using Common.Xamarin.Device.Channel;
using Common.Xamarin.Device.Channel.Specification;
using Common.Xamarin.Device.Predecessor;
using Common.Xamarin.Device.Setting;
using Common.Xamarin.Extensions;
using Common.Xamarin.User.Location;
using Common.Xamarin.User.Preferences;
using Common.Xamarin.UserDialogs;
using Common.Xamarin.Utils;
using Newtonsoft.Json;
using BridaRa.Enums;
using BridaRa.Helper;
using BridaRa.Models;
using BridaRa.Services;
using Xamarin.Forms;

namespace BridaRa.ViewModels
{
    public class DeviceSettingsPageViewModel : BaseViewModel, IRefreshData
    {
        public IAuthenticationService AuthenticationService { get; }
        private readonly IDataService _dataService;
        private readonly IUserDialogs _userDialogs;
        private readonly NavigationService _navigationService;

        private List<ChannelSpecificationViewModel> _channels;

        /// <summary>
        /// Copy of the channel settings taken in the finally block of every GetInfo, whether the
        /// load succeeded or not; CancelAndReset puts it back in place of the edited list.
        /// </summary>
        private ObservableCollection<DeviceSettingViewModel>
            _deviceSettingsBeforeChanges;


        private DeviceViewModel _device;

        public DeviceViewModel Device
        {
            get => _device;
            set => SetProperty(ref _device, value);
        }


        private DeviceSettingsMode _mode;

        public DeviceSettingsMode Mode
        {
            get => _mode;
            set => SetProperty(ref _mode, value);
        }

        private string _actionButtonTitle;

        public string ActionButtonTitle
        {
            get => _actionButtonTitle;
            set => SetProperty(ref _actionButtonTitle, value);
        }

        private string _switchButtonTitle;

        public string SwitchButtonTitle
        {
            get => _switchButtonTitle;
            set => SetProperty(ref _switchButtonTitle, value);
        }


        private bool _saveCancelVisible;

        public bool SaveCancelVisible
        {
            get => _saveCancelVisible;
            set => SetProperty(ref _saveCancelVisible, value);
        }

        private bool _altitudeVisibility;

        public bool AltitudeVisibility
        {
            get => _altitudeVisibility;
            set => SetProperty(ref _altitudeVisibility, value);
        }

        private string _altitudePlaceHolder;

        public string AltitudePlaceHolder
        {
            get => _altitudePlaceHolder;
            set => SetProperty(ref _altitudePlaceHolder, value);
        }

        private bool _hasPredecessor;

        public bool HasPredecessor
        {
            get => _hasPredecessor;
            set => SetProperty(ref _hasPredecessor, value);
        }

        private bool _hasPredecessorCandidates;

        public bool HasPredecessorCandidates
        {
            get => _hasPredecessorCandidates;
            set => SetProperty(ref _hasPredecessorCandidates, value);
        }


        private bool _editButtonVisible;

        public bool EditButtonVisible
        {
            get => _editButtonVisible;
            set => SetProperty(ref _editButtonVisible, value);
        }

        private bool _loggingLabelVisible;

        public bool LoggingLabelVisible
        {
            get => _loggingLabelVisible;
            set => SetProperty(ref _loggingLabelVisible, value);
        }

        private bool _locationButtonVisible;

        public bool LocationsButtonVisible
        {
            get => _locationButtonVisible;
            set => SetProperty(ref _locationButtonVisible, value);
        }

        private List<LocationItem> _locationsItems;

        public List<LocationItem> LocationsItems
        {
            get => _locationsItems;
            set => SetProperty(ref _locationsItems, value);
        }

        private List<PredecessorViewModel> _predecessorList;

        public List<PredecessorViewModel> PredecessorList
        {
            get => _predecessorList;
            set => SetProperty(ref _predecessorList, value);
        }

        private ObservableCollection<DeviceSettingViewModel> _deviceSettings;

        /// <summary>
        /// The bound list is replaced as a whole, never changed item by item, so each assignment
        /// raises one change notification for the page.
        /// </summary>
        public ObservableCollection<DeviceSettingViewModel> DeviceSettings
        {
            get => _deviceSettings;
            set => SetProperty(ref _deviceSettings, value);
        }

        private UnitOfMeasure _uom;

        public UnitOfMeasure Uom
        {
            get => _uom;
            set => SetProperty(ref _uom, value);
        }


        /// <summary>
        /// Holds the last three-digit positive altitude seen by RoundPositiveNumber.
        /// </summary>
        int? tempAltitude = null;

        private int? _altitude;

        /// <summary>
        /// Reading rounds the stored value, while the setter stores the raw one, so anything that
        /// reads Altitude, including SaveSettings, gets the rounded figure. Rounding happens only
        /// when Device and Device.Altitude are set and the text of _altitude has at least three
        /// characters: 47 comes back as 47, -12 goes to RoundNegativeNumber and becomes -10, and
        /// 347 goes to RoundPositiveNumber. A null _altitude prints as an empty string and comes
        /// back unchanged.
        /// </summary>
        public int? Altitude
        {
            get
            {
                if (Device != null)
                {
                    if (Device.Altitude != null && _altitude.ToString().Length >=3)
                    {
                        // The sign is taken from the first character of the text, so any negative
                        // value goes to the negative branch.
                        if (_altitude.ToString().Substring(0,1) == "-")
                            return RoundNegativeNumber();
                        else
                            return RoundPositiveNumber();
                    }
                    else
                    {
                        return _altitude;
                    }
                }
                else
                {
                    return _altitude;
                }
            }
            set => SetProperty(ref _altitude, value);

        }


        private int _timeZone;

        public int TimeZone
        {
            get => _timeZone;
            set
            {
                SetProperty(ref _timeZone, value);
                // TimeZoneString is derived from TimeZone, so its change has to be raised here by
                // hand or bindings to it would keep the old text.
                RaisePropertyChanged("TimeZoneString");
            }
        }

        /// <summary>
        /// Uses the numeric TimeZone directly as the index into the TimeZones table to get the
        /// display text.
        /// </summary>
        public string TimeZoneString => Common.Xamarin.TimeZone.DeviceCloudTimeZone.TimeZones[TimeZone];


        /// <summary>
        /// Rounds to the nearest ten with halves going up: 344 leaves 4 and gives 340, while 345
        /// leaves 5 and gives 345 - 5 + 10 = 350.
        /// </summary>
        private int RoundValue(string beforeRoundingValue)
        {

            int tempVal = Int32.Parse(beforeRoundingValue) % 10;
            if (tempVal < 5)
                return Int32.Parse(beforeRoundingValue) - tempVal;
            else
                return Int32.Parse(beforeRoundingValue) - tempVal + 10;
        }

        /// <summary>
        /// The C# remainder keeps the sign of the dividend, so -17 % 10 is -7. That is not above
        /// -5, so the result is -17 + 7 - 10 = -20, while -12 gives -2 and then -10. Halves round
        /// away from zero: -15 becomes -20.
        /// </summary>
        private int RoundNegativeValue(string beforeRoundingValue)
        {

            int tempVal = Int32.Parse(beforeRoundingValue) % 10;
            if (tempVal > -5)
                return Int32.Parse(beforeRoundingValue) - tempVal;
            else
                return Int32.Parse(beforeRoundingValue) - tempVal - 10;
        }

        /// <summary>
        /// Only text of exactly three characters, meaning a two-digit negative such as -47, is
        /// rounded. -123 has four characters and gives null. The Altitude getter calls this only
        /// for text of at least three characters, so -5 never reaches it.
        /// </summary>
        private int? RoundNegativeNumber()
        {
            if (_altitude.ToString().Length == 3)
           {
                return RoundNegativeValue(_altitude.ToString());
            }
            return null;
        }

        /// <summary>
        /// Handles three- and four-digit positives; five digits or more give null. A three-digit
        /// value is cached in tempAltitude and rounded, so 347 becomes 350; 1234 becomes 1230.
        /// </summary>
        private int? RoundPositiveNumber()
        {
            if (_altitude.ToString().Length == 3)
            {
                tempAltitude = _altitude;
                return RoundValue(tempAltitude.ToString());
            }
            else if (_altitude.ToString().Length == 4)
            {
                // The current value itself, whatever was read before it: 1234 rounds to 1230.
                var localAlt = _altitude.ToString();
                int finalAltitude = RoundValue(localAlt);
                // Four-digit values that round above 2500 give null: 2504 stays at 2500, but 2506
                // rounds to 2510 and returns null.
                if (finalAltitude > 2500)
                    return null;
                else
                return finalAltitude;
            }
            return null;
        }

        private LoggingInterval _loggingInterval;

        public LoggingInterval LoggingInterval
        {
            get => _loggingInterval;
            set => SetProperty(ref _loggingInterval, value);
        }

        private string _predecessorName;

        public string PredecessorName
        {
            get => _predecessorName;
            set => SetProperty(ref _predecessorName, value);
        }

        private LocationViewModel _location;

        public LocationViewModel Location
        {
            get => _location;
            set => SetProperty(ref _location, value);
        }

        private string _deviceName;

        public string DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }

        private string _serialNumber;

        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }

        private string _description;

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        /// <summary>
        /// All commands are created before GetInfo runs, so they exist as soon as the page binds.
        /// GetInfo is async void and is not awaited, so the constructor returns while locations and
        /// device data are still loading.
        /// </summary>
        public DeviceSettingsPageViewModel(
            DeviceViewModel device,
            IAuthenticationService authenticationService,
            NavigationService navService,
            IUserDialogs userDialogs,
            IDataService dataService
        )
        {
            Device = device;
            AuthenticationService = authenticationService;
            _dataService = dataService;
            _userDialogs = userDialogs;
            _navigationService = navService;

            PredecessorList = new List<PredecessorViewModel>();
            EditSaveCommand = new Command(HandleEditCommand);
            CancelCommand = new Command(CancelAndReset);
            LocationSelectedCommand = new Command<LocationItem>(DoSelectLocation);
            PredecessorSelectedCommand = new Command<PredecessorViewModel>(DoSelectPredecessor);
            RefreshCommand = new Command(GetInfo);
            DeactivateCommand = new Command(Deactivate);
            ShowLocationsCommand = new Command(DoShowLocationCommand);
            ShowLoggingIntervalCommand = new Command(DoShowLoggingIntervalCommand);
            ShowPredecessorCandidatesCommand = new Command(DoPredecessorCandidate);
            LocationsItems = new List<LocationItem>();

            GetInfo();
        }

        public Command EditSaveCommand { get; }
        public Command CancelCommand { get; }
        public Command<LocationItem> LocationSelectedCommand { get; }
        public Command<PredecessorViewModel> PredecessorSelectedCommand { get; }
        public Command RefreshCommand { get; }
        public Command DeactivateCommand { get; }
        public Command ShowLocationsCommand { get; }
        public Command ShowLoggingIntervalCommand { get; }
        public Command ShowPredecessorCandidatesCommand { get; }


        /// <summary>
        /// The action sheets open only in edit mode, because SaveCancelVisible is set to true only
        /// in SwitchToEditMode. The chosen location is assigned straight to Location.
        /// </summary>
        private void DoShowLocationCommand()
        {
            if (!SaveCancelVisible)
            {
                return;
            }

            _userDialogs.DeviceLocationActionSheet(LocationsItems.Select(item => item.Location).ToList(),
                (selectedLocation) => { Location = selectedLocation; }
            );
        }


        private void DoPredecessorCandidate()
        {
            if (!SaveCancelVisible)
            {
                return;
            }

            // Choosing no predecessor sets the name to "None". While HasPredecessor is true,
            // ValidSettings then rejects the save unless a candidate is actually named "None".
            _userDialogs.DevicePredecessorActionSheet(PredecessorList,
                (predecessor) => { PredecessorName = predecessor?.name ?? "None"; }
            );
        }

        private void DoShowLoggingIntervalCommand()
        {
            if (!SaveCancelVisible)
            {
                return;
            }

            _userDialogs.LoggingIntervalActionSheet(
                (selectedInterval) => { LoggingInterval = selectedInterval; }
            );
        }

        /// <summary>
        /// Clears every Selected flag, then marks the first candidate whose serial number matches
        /// the choice, so with duplicate serial numbers only the first one is marked.
        /// </summary>
        private void DoSelectPredecessor(PredecessorViewModel selectedPredecessor)
        {
            foreach (var predecessor in PredecessorList)
            {
                predecessor.Selected = false;
            }

            PredecessorName = selectedPredecessor.name;


            var prevItem = PredecessorList.FirstOrDefault(x => x.serialNumber == selectedPredecessor.serialNumber);
            if (prevItem != null)
            {
                prevItem.Selected = true;
            }
        }


        /// <summary>
        /// Same pattern as predecessor selection, but items are matched by Name, so with duplicate
        /// names only the first is marked.
        /// </summary>
        private void DoSelectLocation(LocationItem location)
        {
            foreach (var locationItem in LocationsItems)
            {
                locationItem.Selected = false;
            }

            Location = location.Location;


            var prevItem = LocationsItems.FirstOrDefault(x => x.Name == location.Name);
            if (prevItem != null)
            {
                prevItem.Selected = true;
            }
        }

        /// <summary>
        /// SwitchToReadOnlyMode then calls PopulateFields, which rebuilds DeviceSettings from
        /// Device.DeviceSettings whenever the device has settings. So the restored backup stays on
        /// screen only when the device has none.
        /// </summary>
        private void CancelAndReset()
        {
            DeviceSettings = _deviceSettingsBeforeChanges;
            SwitchToReadOnlyMode();
        }

        /// <summary>
        /// Repopulates every field from Device, which discards unsaved edits to the name,
        /// description, location and the other fields.
        /// </summary>
        private void SwitchToReadOnlyMode()
        {
            Mode = DeviceSettingsMode.ReadOnly;
            ActionButtonTitle = StringResources.Edit;
            SaveCancelVisible = false;
            EditButtonVisible = AuthenticationService.LoggedInUser.IsAdmin;
            LocationsButtonVisible = false;
            LoggingLabelVisible = true;
            SwitchButtonTitle = "Edit";

            if (Device != null)
                PopulateFields(Device);
        }

        /// <summary>
        /// One button serves both steps: the first press enters edit mode and the next press saves.
        /// </summary>
        private void HandleEditCommand()
        {
            if (Mode == DeviceSettingsMode.ReadOnly)
            {
                SwitchToEditMode();
                return;
            }

            SaveSettings();
        }

        /// <summary>
        /// Runs as async void, so every error has to be handled here, because callers cannot
        /// observe it. Validation sits in its own try so that an exception thrown while checking
        /// gives the general alert instead of escaping. IsBusy is checked only after validation, so
        /// validation alerts still appear while another operation runs.
        /// </summary>
        private async void SaveSettings()
        {
            try
            {
                //validate inputs before saving
                if (!ValidSettings() || IsBusy)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                await _userDialogs.AlertAsync(StringResources.GeneralErrorMessage, StringResources.GeneralErrorTitle,
                    "OK");
                return;
            }

            var success = true;
            try
            {
                IsBusy = true;
                //update device object, then pass to service to save
                for (var i = 0; i < DeviceSettings.Count; i++)
                {
                    DeviceSettingViewModel deviceSetting = Device.DeviceSettings[i];
                    DeviceSettingViewModel setting = DeviceSettings[i];


                    deviceSetting.Min = setting.Min;
                    deviceSetting.Max = setting.Max;
                    // A blank alias or the "Not Set" placeholder is stored as null, so the
                    // placeholder text is never saved as a real alias.
                    deviceSetting.Alias = string.IsNullOrWhiteSpace(setting.Alias) || setting.Alias == "Not Set"
                        ? null
                        : setting.Alias;
                }

                // ValidSettings has already rejected a null Location, so reading Id here is
                // reached only with a location chosen.
                Device.LocationId = Location.Id;
                Device.Description = Description;
                Device.SerialNumber = SerialNumber;
                Device.LoggingInterval = LoggingInterval;
                Device.Name = DeviceName;
                // The chosen predecessor name is turned back into a serial number. If no candidate
                // has that name, or HasPredecessor is false, null is stored.
                Device.PredecessorSerialNumber = HasPredecessor
                    ? PredecessorList.FirstOrDefault(x => x.name == PredecessorName)?.serialNumber
                    : null;
                // Reads through the rounding getter, so the saved altitude is the rounded one, for
                // example 347 is saved as 350.
                Device.Altitude = Altitude;
                Device.TimeZone = TimeZone;

                await _dataService.EditDevice(Device);

                SwitchToReadOnlyMode();
            }
            catch (Exception e)
            {
                success = false;
                await _userDialogs.AlertAsync(StringResources.GeneralErrorMessage, StringResources.GeneralErrorTitle,
                    "OK");
            }
            finally
            {
                // IsBusy is cleared before the refresh below, otherwise GetInfo would see the flag
                // still set and return without reloading.
                IsBusy = false;
            }

            if (success)
            {
                await _userDialogs.AlertAsync(StringResources.SettingsSaved, StringResources.SettingsTitle, "OK");
                RefreshCommand.Execute(null);
            }
        }

        /// <summary>
        /// Asks for confirmation first. Even after a yes, nothing happens unless the page is in
        /// edit mode. The loading indicator is disposed by the using block as soon as DeleteDevice
        /// finishes, and the page navigates to the device list only if the delete did not throw.
        /// </summary>
        private async void Deactivate()
        {
            var response = await _userDialogs.ConfirmAsync(StringResources.DeactivateMessage, StringResources.DeactivateTitle,
                StringResources.Yes, StringResources.No);

            if (!response)
            {
                return;
            }


            try
            {
                IsBusy = true;

                if (Mode == DeviceSettingsMode.Edit)
                {
                    using (_userDialogs.Loading())
                    {
                        await _dataService.DeleteDevice(SerialNumber);
                    }

                    _navigationService.GoToDevices();
                }
            }
            catch (Refit.ApiException apiException)
            {
                //handle api exceptions
                var content = StringResources.ApiErrorMessage;
                // The API's own ErrorDescription replaces the generic message only when the
                // response has content that parses to a non-blank description.
                if (apiException.HasContent)
                {
                    var apiError =
                        Common.DeviceCloud.APIClient.Models.ApiError.FromContent(
                            apiException.Content);
                    if (!string.IsNullOrWhiteSpace(apiError?.ErrorDescription))
                    {
                        content = apiError.ErrorDescription;
                    }
                }

                await _userDialogs.AlertAsync(content, StringResources.ApiErrorTitle, "OK");
                // The return still runs the finally block, so IsBusy is cleared on this path too.
                return;
            }
            catch (Exception)
            {
                await _userDialogs.AlertAsync(StringResources.TryAgain, StringResources.GeneralErrorTitle, "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Checks run in a fixed order, and the first failure shows its alert and returns false.
        /// AlertAsync is not awaited, so false is returned while the alert is still on screen.
        /// </summary>
        private bool ValidSettings()
        {
            if (Location == null)
            {
                _userDialogs.AlertAsync(StringResources.LocationError, StringResources.GeneralErrorTitle, "OK");
                return false;
            }

            //if there is a predecessor check to make sure it is selected
            if (PredecessorList.FirstOrDefault(x => x.name == PredecessorName) == null && HasPredecessor)
            {
                _userDialogs.AlertAsync(StringResources.SelectPredecessorDevice, StringResources.GeneralErrorTitle, "OK");
                return false;
            }

            try
            {
                //get current mdoels settings to check against inputs
                var deviceModel = _dataService.DeviceModels.First(x => x.Id == Device.DeviceModelId);

                // Setting i is checked against ChannelSpecifications[i], so a model with fewer
                // specifications than settings throws and fails validation. For example, with a
                // specification of 0 to 100, a minimum of -5 fails the min check, a maximum of 150
                // fails the max check, and 50 to 50 fails the min/max check.
                for (var i = 0; i < DeviceSettings.Count; i++)
                {
                    DeviceSettingViewModel deviceSetting = DeviceSettings[i];
                    if (deviceSetting.Alias?.Length > 25)
                    {
                        _userDialogs.AlertAsync(StringResources.AliasValidation, deviceSetting.ChannelName, "OK");
                        return false;
                    }

                    if (deviceSetting.Min < deviceModel.ChannelSpecifications[i].Min)
                    {
                        _userDialogs.AlertAsync(string.Format(StringResources.DeviceModelMin +" {0}", deviceModel.ChannelSpecifications[i].Min),
                            deviceSetting.ChannelName, "OK");
                        return false;
                    }

                    if (deviceSetting.Max > deviceModel.ChannelSpecifications[i].Max)
                    {
                        _userDialogs.AlertAsync(string.Format(StringResources.DeviceModelMax + " {0}", deviceModel.ChannelSpecifications[i].Max),
                            deviceSetting.ChannelName, "OK");
                        return false;
                    }

                    if (deviceSetting.Max <= deviceSetting.Min)
                    {
                        _userDialogs.AlertAsync(StringResources.MinMaxCheck, deviceSetting.ChannelName, "OK");
                        return false;
                    }

                      
                }
            }
            catch (Exception e)
            {
                _userDialogs.AlertAsync(StringResources.GeneralErrorTitle, "Enter a valid value!", "OK");
               return false;
            }


            return true;
        }

        /// <summary>
        /// Each setting is rebuilt through ToNetModel and ToViewModel, so edit mode works on a new
        /// list instance rather than the one shown in read-only mode.
        /// </summary>
        private void SwitchToEditMode()
        {
            Mode = DeviceSettingsMode.Edit;
            ActionButtonTitle = StringResources.Save;
            SaveCancelVisible = true;
            EditButtonVisible = AuthenticationService.LoggedInUser.IsAdmin;
            LocationsButtonVisible = true;
            LoggingLabelVisible = false;
            SwitchButtonTitle = "Save";

            DeviceSettings = DeviceSettings
                .Select(deviceSetting => deviceSetting.ToNetModel().ToViewModel())
                .ToObservableCollection();
        }

        /// <summary>
        /// Unnamed and null locations are dropped, and every item starts unselected. Errors are
        /// shown but not rethrown, so GetInfo still goes on to load the device.
        /// </summary>
        private async Task GetLocations()
        {
            try
            {
                var locations = await _dataService.GetAllLocations();
                if (locations != null)
                {
                    locations = locations.Where(x => !string.IsNullOrEmpty(x?.Name)).ToList();
                    LocationsItems = locations.Select(location => new LocationItem
                    {
                        Location = location,
                        Name = location.Name,
                        Selected = false
                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, StringResources.GeneralErrorTitle, "OK");
            }
        }

        /// <summary>
        /// Locations load before the device so that PopulateFields can find the device's location
        /// in LocationsItems. Read-only fields are refreshed only in read-only mode, so a refresh
        /// during editing keeps the page in edit mode.
        /// </summary>
        private async void GetInfo()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                await GetLocations();
                await GetDevice();

                if (Mode == DeviceSettingsMode.ReadOnly)
                {
                    SwitchToReadOnlyMode();
                }
            }
            catch (Refit.ApiException)
            {
                await _userDialogs.AlertAsync(StringResources.GeneralErrorMessage,
                    StringResources.DeviceSettingsError, "OK");
                return;
            }
            catch (Exception)
            {
                await _userDialogs.AlertAsync(StringResources.GeneralErrorMessage, StringResources.DeviceSettingsError,
                    "OK");
                return;
            }
            finally
            {
                // Runs on every path, including the early returns in the catch blocks, so the
                // backup is always retaken from whatever DeviceSettings holds at that point.
                IsBusy = false;

                _deviceSettingsBeforeChanges = DeviceSettings //create a backup of existing channel settings
                    .Select(deviceSetting => deviceSetting.ToNetModel().ToViewModel())
                    .ToObservableCollection();
            }
        }

        /// <summary>
        /// The altitude field starts hidden with the not-applicable placeholder and is shown again
        /// only if a pressure channel is found below.
        /// </summary>
        private async Task GetDevice()
        {
            AltitudePlaceHolder = StringResources.AltitudeNotApplicable;
            AltitudeVisibility = false;

            // Latest readings are fetched again when the summary is missing, has no channels, or
            // its first channel still shows the "Loading.." text.
            if (Device.DeviceSummary == null || !Device.DeviceSummary.Channels.Any() ||
                Device.DeviceSummary.Channels[0].Reading == "Loading..")
            {
                Device.DeviceSummary = await _dataService.GetLatestDeviceData(Device.SerialNumber);
            }
            else
            {
                Device.DeviceSummary =  Device.DeviceSummary;
            }

            DeviceSettings = Device.DeviceSettings
                .Select(deviceSetting => deviceSetting.ToNetModel().ToViewModel())
                .ToObservableCollection();

            // Starts as an empty list so that HasPredecessorCandidates can still be computed if
            // the fetch throws before returning.
            var candidates = new List<PredecessorViewModel>();
            try
            {
                candidates = await _dataService.GetPredecessorCandidates(Device.SerialNumber);
                var list = new List<PredecessorViewModel>();
                foreach (var candidate in candidates)
                {
                    var model = new PredecessorViewModel
                    {
                        name = candidate.name, serialNumber = candidate.serialNumber,
                        Selected = candidate.serialNumber == Device.PredecessorSerialNumber
                    };
                    // Overwritten on every pass, so after the loop the name is the last
                    // candidate's name only if that candidate is the selected one, otherwise it is
                    // empty. PopulateFields sets it again afterwards.
                    PredecessorName = model.Selected ? model.name : "";
                    list.Add(model);

                    // The list is assigned inside the loop, so when there are no candidates
                    // PredecessorList keeps its earlier value.
                    PredecessorList = list;
                }
            }
            catch (Exception e)
            {
            }


            // If the fetch threw, candidates is still the empty list, so HasPredecessorCandidates
            // becomes false.
            HasPredecessorCandidates = candidates.Any();

            foreach (var setting in Device.DeviceSettings)
            {
                // Any channel whose data type is pressure makes the altitude field visible.
                if (setting.DataType == StringResources.Pressure)
                {
                    AltitudeVisibility = true;
                    AltitudePlaceHolder = StringResources.AltitudePlaceHolder;
                }
            }
            // Populating is queued on the main thread and not awaited, so GetDevice, and with it
            // GetInfo, can finish before the fields are filled.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { PopulateFields(Device); });
        }

        /// <summary>
        /// async void, and dispatched on its own, so it can finish after the caller has moved on.
        /// Errors while rebuilding channels are told, and the scalar fields below are still set.
        /// </summary>
        private async void PopulateFields(DeviceViewModel device)
        {
            if (device == null)
            {
                return;
            }

            //because i dont know how to do this without giving the viewmodel knowledge about the device
            //we need set all the items in the setting view to include the data from the device object
            //that came back from the API... super gross, blehh
            try
            {
                // Builds the new list in a local collection and assigns it once, so the page sees
                // an empty list and then the complete one, never a half-built list.
                if (device.DeviceSettings.Any())
                {
                    DeviceSettings = new ObservableCollection<DeviceSettingViewModel>();
                    var tempDeviceSetting = new ObservableCollection<DeviceSettingViewModel>();

                    //Fetch latest device data if liveData present (Hack to fetch liveData again because getDevices call doesnot gets us Liveupdate)
                    if (device.DeviceSettings.Count != Device.DeviceSummary.Channels.Count)
                    {
                        // Readings are refetched when the setting count and the channel count
                        // differ, so that reading i lines up with setting i.
                        Device.DeviceSummary =
                            await _dataService.GetLatestDeviceData(Device.SerialNumber);
                    }

                    for (var i = 0; i < device.DeviceSettings.Count; i++)
                    {
                        DeviceSettingViewModel deviceSetting = device.DeviceSettings[i];
                        // ElementAtOrDefault gives null when there are fewer channels than
                        // settings, and ConvertUnits then receives a null unit label.
                        ChannelStateViewModel channelReading =
                            Device.DeviceSummary?.Channels?.ElementAtOrDefault(i);

                        DeviceSettingViewModel viewModel = deviceSetting.ToNetModel().ToViewModel();
                        //1. Dont cause DeviceSettings Updated if channel LiveReading Updates.
                        viewModel.ChannelName = deviceSetting.Alias == null || string.IsNullOrEmpty(deviceSetting.Alias) ? deviceSetting.ChannelName: deviceSetting.Alias;
                        viewModel.ConvertUnits(
                            channelReading?.UnitLabel);
                        tempDeviceSetting.Add(viewModel);
                    }

                    DeviceSettings = tempDeviceSetting;
                }
            }
            catch (Exception ex)
            {
                _userDialogs.Alert(StringResources.TryAgain, StringResources.RetrieveDataErrorTitle);
            }

            DeviceName = device.Name;
            SerialNumber = device.SerialNumber;
            Description = device.Description;
            // The predecessor name falls back to the raw serial number when that serial is not
            // among the loaded candidates.
            HasPredecessor = device.PredecessorSerialNumber != null;
            if (device.PredecessorSerialNumber != null)
            {
                var prevItem =
                    PredecessorList.FirstOrDefault(x => x.serialNumber == device.PredecessorSerialNumber);
                PredecessorName = prevItem?.name ?? device.PredecessorSerialNumber;
            }
            else
            {
                PredecessorName = "None";
            }

            // Stores the device's raw altitude. Rounding happens only when Altitude is read.
            Altitude = this.Device.Altitude;
            LoggingInterval = device.LoggingInterval;
            TimeZone = Device.TimeZone;

            // When the device has a predecessor, every candidate's Selected flag is cleared,
            // including one that GetDevice marked as matching.
            if (HasPredecessor)
            {
                foreach (var predecessor in PredecessorList)
                {
                    predecessor.Selected = false;
                }
            }


            // Matched by location id. If nothing matches, Location keeps its previous value and no
            // item is marked.
            var location = LocationsItems.FirstOrDefault(x => x.Location.Id == device.LocationId);
            if (location != null)
            {
                Location = location.Location;
                location.Selected = true;
            }
        }

        /// <summary>
        /// Runs the reactivation request through HandleRequestsAsync with the process loading
        /// indicator, passing the whole current Device.
        /// </summary>
        public Task ActivateDeviceAsync()
        {
            return _userDialogs.HandleRequestsAsync(
                RequestLoadingIndicator.Process,
                () => _dataService.ReactivateDeviceAsync(Device)
            );
        }

        /// <summary>
        /// Implemented explicitly so that IRefreshData callers read and set the same IsBusy flag
        /// that the load and save guards check.
        /// </summary>
        bool IRefreshData.IsBusy
        {
            get => IsBusy;
            set => IsBusy = value;
        }
    }
}
