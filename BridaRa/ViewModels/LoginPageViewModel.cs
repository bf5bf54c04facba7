/*
 * Handles sign-in. When a user name was stored earlier, the constructor fills in the stored user
 * name and password. The login command shows a loading dialog and asks the authentication service
 * for a token. On success it navigates to the devices page and stores the entered credentials for
 * the next time. The forgot-password command requests a reset for the current user name.
 */
using Acr.UserDialogs;
using Common.Xamarin.UserDialogs;
using BridaRa.Services;

namespace BridaRa.ViewModels
{
	using Xamarin.Forms;
	using Common.Xamarin.Utils;

	public class LoginPageViewModel : BaseViewModel
	{
		private readonly NavigationService _navigationService;
		private readonly IAuthenticationService _authenticationService;
		private readonly ILocalSettingsService _localSettingsService;
		private readonly IUserDialogs _userDialogs;

		private double _animationOpacity;
		private string _userName;
		private string _password;
		
		public Command LoginCommand { get; }

		public Command ForgotPasswordCommand { get; }

		/// <summary>
		/// True once a user name is stored, which this class does after a successful login.
		/// </summary>
		public bool HasCredentials => !string.IsNullOrEmpty(_localSettingsService.Username);

		public LoginPageViewModel(NavigationService navigationService, 
			IAuthenticationService authenticationService,
			ILocalSettingsService localSettingsService,
			IUserDialogs userDialogs)
		{
			_localSettingsService = localSettingsService;
			_authenticationService = authenticationService;
			_navigationService = navigationService;
			_userDialogs = userDialogs;

			// Starts transparent; the login command sets it to 1 and nothing here sets it back.
			AnimationOpacity = 0;

			if (HasCredentials)
			{
				UserName = localSettingsService.Username;
				Password = localSettingsService.Password;
			}
			
			LoginCommand = new Command(OnLoginCommandExecuted);
			ForgotPasswordCommand = new Command(DoForgotPassword);
		}

		public double AnimationOpacity
		{
			get => _animationOpacity;
			set => SetProperty(ref _animationOpacity , value);
		}

		public string UserName
		{
			get => _userName;
			set => SetProperty(ref _userName, value);
		}

		public string Password
		{
			get => _password;
			set => SetProperty(ref _password, value);
		}

		private async void OnLoginCommandExecuted()
		{
			IsBusy = true;

			AnimationOpacity = 1;

			using (_userDialogs.Loading())
			{
				await _userDialogs.HandleRequestsAsync(RequestLoadingIndicator.None, async () =>
				{
					if (await _authenticationService.GetLoginTokenAsync(UserName, Password))
					{
						// Navigation starts before the credentials are saved, and both happen only
						// when the token request returns true.
						_navigationService.GoToDevices();
						_localSettingsService.Username = UserName;
						_localSettingsService.Password = Password;
					}
				});
			}

			// Reached only if HandleRequestsAsync returns normally.
			IsBusy = false;
		}

		public void DoForgotPassword()
		{
			// Uses whatever UserName holds at that moment, which may be empty or null.
			_authenticationService.RequestPasswordReset(UserName);
		}
	}
}
