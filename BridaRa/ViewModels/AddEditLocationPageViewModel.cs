/*
 * A page view model that shows, creates, edits and deletes one location. The constructor wires the
 * commands and, when given a location, starts Initialize. Initialize picks Add, Edit or ReadOnly
 * mode from that location and may refetch it. It copies the location into the bound Location
 * object and then loads the candidate parent locations through GetParents. The save and delete
 * commands call the data service, set RefreshHelpers.NeedToRefreshLocationsList and pop the page.
 * API failures are shown as alerts, using the server's error description when the response has
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.DeviceCloud.APIClient.Models;
using Common.Xamarin;
using Common.Xamarin.User;
using Common.Xamarin.User.Location;
using Common.Xamarin.UserDialogs;
using Common.Xamarin.Utils;
using Newtonsoft.Json;
using Refit;
using BridaRa.Enums;
using BridaRa.Models;
using BridaRa.Services;
using Xamarin.Forms;


namespace BridaRa.ViewModels {
    /// <summary>
    /// Holds a snapshot of the opened location alongside an editable copy, and exposes visibility
    /// flags that the page binds to for each mode.
    /// </summary>
    public class AddEditLocationPageViewModel : BaseViewModel {
        private readonly NavigationService _navigationService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IDataService _dataService;
        private readonly IUserService _userService;
        private readonly IUserDialogs _userDialogs;


        private LocationDetailMode _mode;
        private bool _placeHolderVisible;
        private List<LocationItem> _parentLocationItems;
        /// <summary>
        /// Maps each offered parent's Id to its name; it is rebuilt on every GetParents call and
        /// used to turn Location.ParentLocationId back into a display name.
        /// </summary>
        private Dictionary<long, string> _parentIds;
        private string _parentName;
        private bool _saveCancelVisible;
        private bool _editButtonVisible;
        /// <summary>
        /// Account of the current user, fetched only in Add mode and stamped onto a new location
        /// just before it is saved.
        /// </summary>
        private long _accountId;
        /// <summary>
        /// Snapshot of the location as loaded, kept so ResetLocationValues can copy the fields
        /// back.
        /// </summary>
        private LocationViewModel _holdLocation;
        private LocationViewModel CurrentLocation;
        private string _timeZoneName;
        private bool _deleteVisible;
        private bool _deleteDisabled;
        private bool _dropDownButtonVisible;
        private bool _isAdmin;

        /// <summary>
        /// The editable copy that the form fields work on; the setter raises no change
        /// notification, so the page sees a replaced instance only if it re-reads the property.
        /// </summary>
        public LocationViewModel Location {
          get;
          set;
        }

        public bool PlaceHolderVisible {
            get => _placeHolderVisible;
            set => SetProperty(ref _placeHolderVisible, value);
        }

        public List<LocationItem> ParentLocationItems {
            get => _parentLocationItems;
            set => SetProperty(ref _parentLocationItems, value);
        }

        public string TimeZoneName {
            get => _timeZoneName;
            set => SetProperty(ref _timeZoneName, value);
        }

        public string ParentName {
            get => _parentName;
            set => SetProperty(ref _parentName, value);
        }

        public bool SaveCancelVisible {
            get => _saveCancelVisible;
            set => SetProperty(ref _saveCancelVisible, value);
        }

        public bool DeleteVisible {
            get => _deleteVisible;
            set => SetProperty(ref _deleteVisible, value);
        }

        public bool DeleteDisabled {
            get => _deleteDisabled;
            set => SetProperty(ref _deleteDisabled, value);
        }

        public bool EditButtonVisible {
            get => _editButtonVisible;
            set => SetProperty(ref _editButtonVisible, value);
        }

        public LocationDetailMode Mode {
            get => _mode;
            set => SetProperty(ref _mode, value);
        }

        public bool DropDownButtonVisible {
            get => _dropDownButtonVisible;
            set => SetProperty(ref _dropDownButtonVisible, value);
        }

        public bool IsAdmin {
            get => _isAdmin;
            set => SetProperty(ref _isAdmin, value);
        }

        /// <summary>
        /// Without a location, Initialize is never run, so Mode keeps its default value and every
        /// visibility flag stays false.
        /// </summary>
        public AddEditLocationPageViewModel(
            LocationItem currentLocation, 
            NavigationService navigationService, 
            IAuthenticationService authenticationService,
            IUserService usrService,
            IUserDialogs userDialogs,
            IDataService dataService
            ) {

            _navigationService = navigationService;
            _authenticationService = authenticationService;
            Location = new LocationViewModel();
            _dataService = dataService;
            _userDialogs = userDialogs;
            _userService = usrService;

            EditSaveCommand = new Command(DoAddOrEditLocation);
            DeleteCommand = new Command(Delete);
            CancelCommand = new Command(Cancel);
            ParentCommand = new Command(DoParentCommand);

            if (currentLocation != null) {
                CurrentLocation = currentLocation.Location;
                Initialize();
            }
        }

        public Command EditSaveCommand { get; }
        public Command DeleteCommand { get; }
        public Command ParentCommand { get; }

        public Command CancelCommand { get; }

        /// <summary>
        /// Builds an action sheet with one option per loaded parent item; picking "None" stores Id
        /// 0 as the parent.
        /// </summary>
        private void DoParentCommand() {
            var config = new ActionSheetConfig();
            config.Title = "Select a parent";
            config.Cancel = new ActionSheetOption("Cancel");
            
            // Before the parents have loaded (or when loading them failed) only Cancel is offered.
            foreach (var item in ParentLocationItems ?? new List<LocationItem>()) {
                // Each option stores the parent's Id on the edited location, clears every other
                // item's Selected flag, marks this item and shows its name.
                var opt = new ActionSheetOption(item.Name, () => { Location.ParentLocationId = item.Location.Id;
                    
                    DeselectLocations();
                    item.Selected = true;
                    ParentName = item.Name;
                });
                config.Options.Add(opt);
            }
            
            _userDialogs.ActionSheet(config);
        }

        /// <summary>
        /// This method is async void, so the constructor does not wait for it; IsBusy signals when
        /// loading ends, and exceptions after the try block are not caught here.
        /// </summary>
        public async void Initialize() {
            IsBusy = true;
            // A location not opened for editing and not yet stored (Id 0) is a new one: Add mode.
            Mode = CurrentLocation.Edit ? LocationDetailMode.Edit : CurrentLocation.Id == 0 ? LocationDetailMode.Add : LocationDetailMode.ReadOnly;
            // A location that has not been stored yet has nothing on the server to delete.
            DeleteDisabled = Mode == LocationDetailMode.Add;

            try {
                // Only admins viewing an existing record read-only get a fresh copy from the
                // server; in the other modes the passed object is used as is.
                if (Mode == LocationDetailMode.ReadOnly && _authenticationService.LoggedInUser.IsAdmin && CurrentLocation.ConcreteId > 0) {
                    CurrentLocation = await _dataService.GetLocation(CurrentLocation.ConcreteId);
                }

                // The refetch may return null, and the passed location may also be null; either
                // way the page stops here with no fields copied.
                if (CurrentLocation == null) {
                    IsBusy = false;
                    return;
                }

                if (Mode == LocationDetailMode.Add) {
                    // In Add mode the account is resolved before the form is filled; if that
                    // lookup throws, the catch below stops the page before any field is copied.
                    _accountId = (await _userService.GetCurrentUser(_authenticationService.LoggedInUser.Username)).AccountId;
                }
            } catch (Exception) {
                await _userDialogs
                    .AlertAsync(StringResources.RetrieveDataErrorTitle, StringResources.TryAgain, "OK")
                    ;
                IsBusy = false;
                return;
            }

            // Only admins get Save and Cancel and the parent drop-down, and only outside ReadOnly
            // mode; for example, a non-admin in Edit mode sees neither Edit nor Save.
            EditButtonVisible = _mode == LocationDetailMode.ReadOnly;
            SaveCancelVisible = _authenticationService.LoggedInUser.IsAdmin && _mode != LocationDetailMode.ReadOnly;
            DropDownButtonVisible = SaveCancelVisible;
            IsAdmin = _authenticationService.LoggedInUser.IsAdmin;

            // The snapshot is the same object as CurrentLocation, while Location receives a
            // field-by-field copy, so edits to the form leave the snapshot unchanged.
            _holdLocation = CurrentLocation;
            Location.Name = CurrentLocation.Name;
            Location.AccountId = CurrentLocation.AccountId;
            Location.Address1 = CurrentLocation.Address1;
            Location.Address2 = CurrentLocation.Address2;
            Location.City = CurrentLocation.City;
            Location.Description = CurrentLocation.Description;
            Location.Id = CurrentLocation.Id;
            Location.LocationUsers = CurrentLocation.LocationUsers;
            Location.ParentLocationId = CurrentLocation.ParentLocationId;
            Location.State = CurrentLocation.State;
            Location.Zip = CurrentLocation.Zip;
            Location.Country = CurrentLocation.Country;
            PlaceHolderVisible = string.IsNullOrEmpty(Location.Name);

            // Parents load last because GetParents excludes the location's own name and resolves
            // ParentName from the ParentLocationId copied just above.
            await GetParents();
            
            IsBusy = false;
        }
            
        /// <summary>
        /// Asks for confirmation first; the server call is made only in Edit mode for a stored
        /// location, and in any other case the page just closes.
        /// </summary>
        private async void Delete() {
            var answer = await _userDialogs.ConfirmAsync(StringResources.DeleteTitle, StringResources.DeleteMessage, StringResources.Yes, StringResources.No);
            if (!answer) {
                return;
            }
            
            try {
                IsBusy = true;
                if (_mode == LocationDetailMode.Edit && Location.Id != 0) {
                    using (UserDialogs.Instance.Loading()) {
                        await _dataService.DeleteLocation(Location.Id);
                    }
                }

                // Setting the refresh flag before popping lets the list page reload when it
                // reappears.
                RefreshHelpers.NeedToRefreshLocationsList = true;
                await _navigationService.PopAsync();
            } catch (ApiException exception) {
                var msg = StringResources.ApiErrorMessage;
                if (exception.HasContent) {
                    // When the error body parses and has a non-blank description, that text
                    // replaces the generic API message.
                    var apiError = ApiError.FromContent(exception.Content);
                    if (!string.IsNullOrWhiteSpace(apiError?.ErrorDescription)) {
                        msg = apiError.ErrorDescription;
                    }
                }


                await _userDialogs
                    .AlertAsync(
                        StringResources.ApiErrorTitle, 
                        msg, 
                        "OK");
                return;
            } catch (Exception) {
                await _userDialogs
                    .AlertAsync(StringResources.GeneralErrorTitle, StringResources.TryAgain, "OK");
                return;
            } finally {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Validation runs before IsBusy is set, so a rejected form never shows the busy state.
        /// </summary>
        private async void DoAddOrEditLocation() {
            var validated = ValidateFields();

            if (!validated) {
                return;
            }

            try {
                IsBusy = true;
                // The list of location users is replaced with an empty list rather than sent as
                // null.
                if (Location.LocationUsers == null) {
                    Location.LocationUsers = new List<UserViewModel>();
                }
                var successful = false;
                // Only a new location is added; one opened read-only or for editing is stored already.
                if (_mode != LocationDetailMode.Add) {

                    using (UserDialogs.Instance.Loading()) {
                        await _dataService.EditLocation(Location);
                    }

                    successful = true;

                } else {
                    Location.AccountId = _accountId;

                    // successful becomes true only after AddNewLocation has returned inside the
                    // lambda, so the page closes only when the add call completed.
                    await _userDialogs.HandleRequestsAsync(RequestLoadingIndicator.Native, 
                        async () => {
                            await _dataService.AddNewLocation(Location);
                            successful = true;
                        }
                    );
                    
                }

                // After a save succeeds the list page is told to refresh and this page is popped;
                // when successful stays false the page stays open with the entered values.
                if (successful) {
                    RefreshHelpers.NeedToRefreshLocationsList = true;
                    await _navigationService.PopAsync();
                }
 

            } catch (ApiException exception) {
                var msg = StringResources.ApiErrorMessage;
                if (exception.HasContent) {
                    var apiError = ApiError.FromContent(exception.Content);
                    if (!string.IsNullOrWhiteSpace(apiError?.ErrorDescription)) {
                        msg = apiError.ErrorDescription;
                    }
                }


                await _userDialogs
                    .AlertAsync(
                        StringResources.ApiErrorTitle, 
                        msg, 
                        "OK");
                return;
            } catch (Exception) {
                await _userDialogs
                    .AlertAsync(StringResources.GeneralErrorTitle, StringResources.TryAgain, "OK");
                return;
            } finally {
                IsBusy = false;
            }
        }

        private bool ValidateFields() {
            if  (string.IsNullOrEmpty(Location.Name)) {
                _userDialogs.AlertAsync(StringResources.GeneralErrorMessage, StringResources.LocationNameError, "OK");
                return false;
            }
            if  (string.IsNullOrEmpty(Location.Address1)) {
                _userDialogs.AlertAsync(StringResources.GeneralErrorMessage, StringResources.Address1Error, "OK");
                return false;
            }
            if  (string.IsNullOrEmpty(Location.City)) {
                _userDialogs.AlertAsync(StringResources.GeneralErrorMessage, StringResources.CityError, "OK");
                return false;
            }
            if  (string.IsNullOrEmpty(Location.State)) {
                _userDialogs.AlertAsync(StringResources.GeneralErrorMessage, StringResources.StateError, "OK");
                return false;
            }
            if  (string.IsNullOrEmpty(Location.Zip)) {
                _userDialogs.AlertAsync(StringResources.GeneralErrorMessage, StringResources.ZipError, "OK");
                return false;
            }
            if  (string.IsNullOrEmpty(Location.Country)) {
                _userDialogs.AlertAsync(StringResources.GeneralErrorMessage, StringResources.CountryError, "OK");
                return false;
            }

            // The chosen parent name must still match a loaded item or be "None"; the selection
            // dialog sets ParentName only from ParentLocationItems, so this mostly catches a stale
            // name after the list is reloaded, or a parent list that never loaded.
            if ((ParentLocationItems == null || ParentLocationItems.All(x => x.Name != ParentName)) && ParentName != StringResources.None) {
                _userDialogs.AlertAsync(StringResources.GeneralErrorMessage, StringResources.LocationParentError, "OK");
                return false;
            }
            return true;
        }

        

        /// <summary>
        /// Admins are offered every location as a parent, and for them a null result becomes an
        /// empty list; everyone else gets only their own locations.
        /// </summary>
        private async Task GetParents() {
            try {
                using (UserDialogs.Instance.Loading()) {

                    List<LocationViewModel> data;
                    if (_authenticationService.LoggedInUser.IsAdmin) {
                        data = await _dataService.GetAllLocations() ?? new List<LocationViewModel>();
                    } else {
                        data = await _dataService.GetUserLocations();
                    }

                    _parentIds = new Dictionary<long, string>();
                    var parentList = new List<LocationItem>();
                    // Entries without a name are dropped, and a "None" entry with Id 0 is put
                    // first so that no parent can be picked.
                    var candidates = data.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();

                    candidates.Insert(0, new LocationViewModel() {Id = 0, Name = StringResources.None});
                    
                    foreach (var candidate in candidates) {

                        // Any candidate whose name equals the edited location's name is skipped,
                        // so the location cannot become its own parent; any other location with
                        // that same name is skipped as well.
                        if (string.IsNullOrEmpty(candidate.Name) || candidate.Name == Location.Name) {
                            continue;
                        }
                        
                        // Dictionary.Add throws on a repeated Id. The catch below then shows an
                        // alert, and ParentLocationItems keeps its earlier value.
                        _parentIds.Add(candidate.Id, candidate.Name);
                        var listItem = new LocationItem();
                        listItem.Location = candidate;
                        listItem.Name = candidate.Name;
                        listItem.Selected = false;
                        parentList.Add(listItem);
                    }

                    // For a stored location the name comes from its ParentLocationId; for example,
                    // Id 0 resolves to "None". If the Id is not among the candidates, ParentName
                    // keeps its previous value, and ValidateFields will then reject a save.
                    if (_mode != LocationDetailMode.Add && _parentIds.ContainsKey(Location.ParentLocationId)) {
                        ParentName = _parentIds[Location.ParentLocationId];
                    } else if (_mode == LocationDetailMode.Add) {

                        // A new location starts with no parent.
                        ParentName = StringResources.None;
                    }

                    
                    // The list item is marked by name rather than Id, so with two parents of the
                    // same name only the first is selected.
                    var hold = parentList.FirstOrDefault(x => x.Name == ParentName);
                    if (hold != null) {
                        hold.Selected = true;
                    }

                    ParentLocationItems = parentList;
                }
            } catch (Exception) {
                await _userDialogs
                    .AlertAsync(StringResources.RetrieveDataErrorTitle, StringResources.TryAgain, "OK");
            }
        }

        /// <summary>
        /// Called only from action sheet options, which exist only after ParentLocationItems has
        /// been set, so the list is not null there.
        /// </summary>
        private void DeselectLocations() {
            foreach (var parentItem in ParentLocationItems) {
                parentItem.Selected = false;
            }
        }

        /// <summary>
        /// Closes the page without awaiting the navigation; edits in Location are not saved.
        /// </summary>
        private void Cancel() {
            _navigationService.PopAsync();
        }

        /// <summary>
        /// Switches back to view-only display, hiding Save, Cancel, Delete and the parent drop-down
        /// and showing Edit.
        /// </summary>
        private void GoToReadOnlyMode() {
            Mode = LocationDetailMode.ReadOnly;
            SaveCancelVisible = false;
            EditButtonVisible = true;
            DeleteVisible = false;
            DropDownButtonVisible = false;
        }

        private void GoToEditMode() {
            Mode = LocationDetailMode.Edit;
            SaveCancelVisible = true;
            EditButtonVisible = false;
            // Mode was set to Edit just above, so this condition reduces to whether the logged-in
            // user is an admin.
            DeleteVisible = (Mode == LocationDetailMode.Edit) && _authenticationService.LoggedInUser.IsAdmin;
            DropDownButtonVisible = true;
        }

        /// <summary>
        /// Copies values from the snapshot taken in Initialize back onto the form; it needs
        /// Initialize to have reached that point, because _holdLocation is null before then.
        /// </summary>
        private void ResetLocationValues() {
            var hold = _holdLocation;

            Location.Name = hold.Name;
            Location.AccountId = hold.AccountId;
            Location.Address1 = hold.Address1;
            Location.Address2 = hold.Address2;
            Location.City = hold.City;
            Location.Description = hold.Description;
            Location.Id = hold.Id;
            Location.LocationUsers = hold.LocationUsers;
            Location.ParentLocationId = hold.ParentLocationId;
            Location.State = hold.State;
            Location.Zip = hold.Zip;
            
            // The placeholder shows again whenever the restored name is empty.
            PlaceHolderVisible = string.IsNullOrEmpty(Location.Name);
            ParentLocationItems?.FirstOrDefault(x => x?.Location?.Id != null &&  x.Location.Id == Location.ParentLocationId);
            
        }
    }
}
