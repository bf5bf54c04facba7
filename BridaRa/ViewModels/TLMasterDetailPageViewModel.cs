/*
 * Gives the master-detail page a greeting and the trips-tab visibility, both taken from the
 * logged-in user held by the authentication service.
 */
using System.Diagnostics.CodeAnalysis;
using Common.Xamarin.UserDialogs;
using BridaRa.Services;
using BridaRa.Views;

namespace BridaRa.ViewModels
{
    public class TLMasterDetailPageViewModel : Common.Xamarin.Utils.BaseViewModel
    {
        private readonly IAuthenticationService _authenticationService;

        public TLMasterDetailPageViewModel(IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService; 
            EnableDisableTripsTab();
        }

        private string _userName;

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }
        private bool _isTripsTabVisible;

        public bool IsTripsTabVisible
        {
            get => _isTripsTabVisible;
            set => SetProperty(ref _isTripsTabVisible, value);
        }

        void EnableDisableTripsTab()
        {
            // Read once, in the constructor, so a later change to the account setting shows only
            // in a new instance; LoggedInUser and its Account must be set by then.
            IsTripsTabVisible = _authenticationService.LoggedInUser.Account.IsTraceableGoEnabled;
        }

        public override void OnNavigatedTo()
        {
            // Rebuilt on each navigation, so the greeting follows the current user's first name.
            UserName = "Welcome " + _authenticationService.LoggedInUser.FirstName;
        }
    }
}
