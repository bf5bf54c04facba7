/*
 * Shows the locations visible to the logged-in user and leads to the add/edit location page. The
 * constructor starts loading at once. GetLocations fetches all locations for admins and the user's
 * own ones otherwise, shows the add button only to admins, and has AddLocations turn each location
 * into a LocationItem with a comma-separated user list. Selecting and adding both go to
 * GoToAddEditLocationAsync, with Location.Edit true for an existing item and false for a new one.
 * Request failures are shown in alert dialogs.
 */
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Common.DeviceCloud.APIClient.Models;
using Common.Xamarin.User.Location;
using Common.Xamarin.Utils;
using Newtonsoft.Json;
using Refit;
using BridaRa.Helper;
using BridaRa.Models;
using BridaRa.Services;
using Xamarin.Forms;

namespace BridaRa.ViewModels
{
	public class LocationsPageViewModel : BaseViewModel, IRefreshData
	{

		private readonly IUserService _userService;
		private readonly IAuthenticationService _authenticationService;

		private readonly NavigationService _navigationService;
		private readonly IDataService _dataService;
		private readonly IUserDialogs _dialogService;
		/// <summary>
		/// Maps location id to name and is rebuilt on each AddLocations call; only locations with a
		/// positive id and a non-empty name are added, and a repeated id makes Add throw, which
		/// GetLocations reports as a general error.
		/// </summary>
		private Dictionary<long, string> _locationIds = new Dictionary<long, string>();
		private List<LocationItem> _locations;
		private bool _addButtonVisible;
		private bool _isRefreshing;

		public LocationsPageViewModel(IAuthenticationService authenticationService,
			NavigationService navigationService, 
			IUserService usrService, 
			IDataService dataService, 
			IUserDialogs dialogService)
		{
			_authenticationService = authenticationService;
			_navigationService = navigationService;
			_userService = usrService;
			Title = "Locations";
			_dataService = dataService;
			_dialogService = dialogService;
			_addButtonVisible = false;

			RefreshCommand = new Command(DoRefresh);
			SelectLocation = new Command<LocationItem>(DoSelectLocation);
			AddNewLocation = new Command<LocationItem>(DoAddNewLocation);
			// GetLocations is async void, so the constructor returns before the data arrives.
			GetLocations();
		}

		public Command<LocationItem> AddNewLocation { get; }

		public bool IsRefreshing
		{
			get => _isRefreshing;
			set => SetProperty(ref _isRefreshing , value);
		}

		public Command RefreshCommand { get; }

		public Command<LocationItem> SelectLocation { get; }

		public List<LocationItem> Locations
		{
			get => _locations;
			set => SetProperty(ref _locations, value);
		}
		public bool AddButtonVisible
		{
			get => _addButtonVisible;
			set => SetProperty(ref _addButtonVisible , value);
		}

		private void DoAddNewLocation(LocationItem l)
		{
			// The command argument is replaced; a fresh item with an empty LocationViewModel in
			// non-edit mode is always sent.
			l = new LocationItem
			{
				Location = new LocationViewModel
				{
					Edit = false
				}
			};
			GoToLocationsPage(l);
		}

		private void DoSelectLocation(LocationItem l)
		{
			l.Location.Edit = true;
			// A positive Id is copied and zero or negative ids become 0, so -3 gives 0.
			l.Location.ConcreteId = l.Location.Id > 0 ? l.Location.Id : 0L;
			GoToLocationsPage(l);
		}

		private async void GoToLocationsPage(LocationItem locationItem)
		{
			await _navigationService.GoToAddEditLocationAsync(locationItem);
		}

		private async void GetLocations()
		{
			
			try
			{
				IsBusy = true;
				// The list is cleared before fetching, so a failed load leaves the page empty.
				Locations = new List<LocationItem>();
				using (_dialogService.Loading())
				{
					List<LocationViewModel> locations;

					if (_authenticationService.LoggedInUser.IsAdmin)
					{
						locations = await _dataService.GetAllLocations();
					}
					else
					{
						locations = await _dataService.GetUserLocations();
					}

					// Set after the fetch, so a failing request keeps the button's previous
					// visibility.
					AddButtonVisible = _authenticationService.LoggedInUser.IsAdmin;

					if (locations != null)
					{
						AddLocations(locations);
					}
				}
			}
			catch (ApiException apiEx)
			{
				var message = StringResources.ApiErrorMessage;
				if (apiEx.HasContent)
				{
					var detailError = ApiError.FromContent(apiEx.Content);
					if (!string.IsNullOrWhiteSpace(detailError?.ErrorDescription))
					{
						message = detailError.ErrorDescription;
					}
				}
				// Shows the server's error description when the content parses to one with text,
				// otherwise the generic API message; finally still clears IsBusy after this
				// return.
				await _dialogService.AlertAsync(message, StringResources.ApiErrorTitle, "OK");
				return;
			}
			catch (System.Exception e)
			{
				await _dialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.GeneralErrorTitle, "OK");
			}
			finally
			{
				IsBusy = false;
			}
		}

		private void AddLocations(IEnumerable<LocationViewModel> locations)
		{
			var newLocations = new List<LocationItem>();
			_locationIds = new Dictionary<long, string>();

			foreach (var location in locations)
			{
				var item = new LocationItem
				{
					Name = location.Name,
					Location = location
				};

				if (location.Id > 0 && !string.IsNullOrEmpty(location.Name))
				{
					_locationIds.Add(location.Id, location.Name);
				}

				// Joins user names with ", " after every user except the last, so users A and B
				// give "A, B"; Users starts null and stays null when a location has no users.
				foreach (var user in location.LocationUsers)
				{
					item.Users += user.FullName;

					if (user != location.LocationUsers.Last())
					{
						item.Users += ", ";
					}
				}

				newLocations.Add(item);
			}

			Locations = newLocations;
		}

		private void DoRefresh()
		{
			// The flag is raised and cleared at once, so a view bound to it is released right away
			// while GetLocations shows its own loading dialog.
			IsRefreshing = true;
			IsRefreshing = false;
			GetLocations();
		}

		/// <summary>
		/// Explicit interface member forwarding to the base view model's IsBusy.
		/// </summary>
		bool IRefreshData.IsBusy
		{
			get => IsBusy;
			set => IsBusy = value;
		}
	}
}
