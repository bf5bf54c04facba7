/*
 * Fetches every user of the account into _allUsers. The visible Users list is then derived from it
 * by segment, so switching segments filters locally without another request. Loading starts in the
 * constructor and again on RefreshCommand. A failed load shows a generic alert and keeps whatever
 * list was there. Selecting a user and adding a new one both go to the add/edit page.
 */
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Common.Xamarin.User;
using Common.Xamarin.Utils;
using BridaRa.Services;
using Xamarin.Forms;

namespace BridaRa.ViewModels
{
	/// <summary>
	/// Lists the account's users; the segments show all of them (0), the admins (1) or the other
	/// users (2).
	/// </summary>
	public class UsersPageViewModel : BaseViewModel, IRefreshData
	{
		private readonly IAuthenticationService _authenticationService;
		private readonly NavigationService _navigationService;
		private readonly IUserService _userService;
		private readonly IUserDialogs _dialogService;
		/// <summary>
		/// Starts empty so FilterUsers yields an empty list rather than failing before the first
		/// load completes.
		/// </summary>
		private List<UserViewModel> _allUsers = new List<UserViewModel>();
		private List<UserViewModel> _users;
		private int _selectedSegment;
		private bool _isRefreshing;

		public UsersPageViewModel(IAuthenticationService authenticationService,
			NavigationService navigationService,
			IUserService userService,
			IUserDialogs dialogService)
		{
			_authenticationService = authenticationService;
			_navigationService = navigationService;
			_userService = userService;
			_dialogService = dialogService;

			RefreshCommand = new Command(DoRefresh);
			SelectUser = new Command<UserViewModel>(DoSelectUser);
			AddNewUser = new Command(DoAddNewUser);
			GetUsers();
		}

		public Command RefreshCommand { get; }

		public Command<UserViewModel> SelectUser { get; }

		public Command AddNewUser { get; }

		public List<UserViewModel> Users
		{
			get => _users;
			set => SetProperty(ref _users, value);
		}

		public int SelectedSegment
		{
			get => _selectedSegment;
			set
			{
				SetProperty(ref _selectedSegment, value);
				// Filters on every assignment, even when the segment value is unchanged.
				FilterUsers();
			}
		}

		public bool IsRefreshing
		{
			get => _isRefreshing;
			set => SetProperty(ref _isRefreshing, value);
		}

		private async void DoSelectUser(UserViewModel user)
		{
			await _navigationService.GoToAddEditUserAsync(user);
		}

		private async void DoAddNewUser()
		{
			// AddEditUserPageViewModel treats a user without an Account as a new one.
			await _navigationService.GoToAddEditUserAsync(new UserViewModel());
		}

		/// <summary>
		/// Nothing awaits this async void method, so the constructor returns before the users
		/// arrive. Errors are caught here because they could not reach a caller.
		/// </summary>
		private async void GetUsers()
		{
			try
			{
				IsBusy = true;
				using (_dialogService.Loading())
				{
					_allUsers = await _userService.GetAllUsers();
				}
				// Filtering happens only after a successful fetch. After a failure the shown list
				// stays as it was.
				FilterUsers();
			}
			catch (System.Exception)
			{
				await _dialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.GeneralErrorTitle, "OK");
			}
			finally
			{
				IsBusy = false;
				// Stops the pull-to-refresh indicator whether the load succeeded or failed.
				IsRefreshing = false;
			}
		}

		private void FilterUsers()
		{
			// Segment 0 keeps everyone. Segment 1 keeps users whose IsAdmin is true. Segment 2, or
			// any other value, keeps those whose IsAdmin is false. Example: segment 2 tests
			// IsAdmin == false.
			Users = _allUsers.Where(user => SelectedSegment == 0 || user.IsAdmin == (SelectedSegment == 1)).ToList();
		}

		private void DoRefresh()
		{
			// Every refresh refetches from the server rather than refiltering the cached list.
			GetUsers();
		}
	}
}
