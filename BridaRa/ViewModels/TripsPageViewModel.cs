/*
 * Loads all trips on each navigation, shows them by latest start date first, and filters them as
 * the search text changes. OnNavigatedTo fills Trips, the shown list, and _allTrips, an unfiltered
 * copy. SearchText filters from that copy, so every search starts from the full list. NoTrips and
 * ShowTripsList are opposite flags set after each load. Selecting a trip navigates to its info
 * page.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using BridaRa.Services;
using Acr.UserDialogs;
using Common.Xamarin.Trip;
using Common.Xamarin.Utils;
using BridaRa.Helper;

namespace BridaRa.ViewModels
{
    public class TripsPageViewModel : BaseViewModel
    {
        readonly IDataService _dataService;
        readonly IUserDialogs _dialogService;
        readonly NavigationService _navigationService;
        /// <summary>
        /// This is the unfiltered source for search; it is replaced on each load and is never
        /// filtered itself.
        /// </summary>
        ObservableCollection<TripViewModel> _allTrips;
        ObservableCollection<TripViewModel> trips;
        public TripsPageViewModel(NavigationService navigationService,
                                     IUserDialogs dialogService,
                                     IDataService dataService)
        {
            _navigationService = navigationService;
            Title = "Trips";
            _dataService = dataService;
            _dialogService = dialogService;

            SelectTrip = new Command<object>(OnTripSelected);

        }

        void OnTripSelected(object obj)
        {
            // The as cast gives null for anything that is not a TripViewModel, and that null is
            // passed on to the navigation.
            var tripViewModel = obj as TripViewModel;
            _navigationService.GoToTripInfoAsync(tripViewModel);
        }

        /// <summary>
        /// async void override: a fetch failure is told here and clears IsBusy.
        /// </summary>
        public async override void OnNavigatedTo()
        {
            // IsBusy is set before the loading dialog and cleared on both success and failure
            // below.
            IsBusy = true;
            try
            {
                // The loading indicator stays up until this block is left, including when an
                // exception leaves it.
                using (_dialogService.Loading())
                {
                    var results = new ObservableCollection<TripViewModel>(await _dataService.GetAllTripsLite());
                    // Sorted by StartDate descending, so the latest trip comes first.
                    var ordered = new System.Collections.Generic.List<TripViewModel>(results)
                               .OrderByDescending(arg => arg.StartDate).ToList();

                    Trips = new ObservableCollection<TripViewModel>(ordered);

                    // A separate collection of the same trip objects, so filtering can replace
                    // Trips without losing any trip.
                    _allTrips = new ObservableCollection<TripViewModel>(Trips);

                    IsBusy = false;

                    // Set from the full list, not a filtered one. An empty result shows the empty
                    // state and hides the list.
                    NoTrips = !Trips.Any();
                    ShowTripsList = !NoTrips;                
                }
            }
            catch (System.Exception)
            {
                IsBusy = false;
                // Any failure in the fetch or the sort shows the same retry message, and Trips and
                // the flags keep their earlier values.
                await _dialogService.AlertAsync(StringResources.TryAgain, StringResources.RetrieveDataErrorTitle, "OK");
            }
        }
      
        
        public ObservableCollection<TripViewModel> Trips
        {
            get => trips;
            set
            {
                SetProperty(ref trips, value);
            }
        }

        bool _noTrips;
        public bool NoTrips
        {
            get => _noTrips;
            set
            {
                SetProperty(ref _noTrips, value);
            }
        }

        bool _showTripsList;
        public bool ShowTripsList
        {
            get => _showTripsList;
            set
            {
                SetProperty(ref _showTripsList, value);
            }
        }

        string _searchText;
        public string SearchText { 
            get => _searchText;
            set{
                SetProperty(ref _searchText, value);
                // An empty or null text restores the full list. Otherwise a trip stays when its
                // name or serial number contains the text.
                if (!string.IsNullOrEmpty(_searchText))
                {
                    // Name and serial number matching ignore case.
                    var results = _allTrips.Where(x => x.Name.ToLower().Contains(_searchText.ToLower()) || x.SerialNumber.ToLower().Contains(_searchText.ToLower())).ToList();
                    // Trips is replaced with a new collection rather than edited, so its setter
                    // runs on each change of the search text.
                    Trips = new ObservableCollection<TripViewModel>(results);
                }
                else
                {
                    Trips = new ObservableCollection<TripViewModel>(_allTrips);
                }
            }
        }


        public Command<object> SelectTrip { get; }
    }
}
