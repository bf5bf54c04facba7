/*
 * Signs a user in with the password grant, then loads that user's profile, refreshes the device
 * models through DataService and registers the user for push, in that order; other code then reads
 * Token and LoggedInUser from here. A server rejection is shown as an alert and reported as false.
 * Failures after the token arrives reach the caller, with Token already set. It also starts
 * password-reset requests.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.DeviceCloud.APIClient;
using Common.DeviceCloud.APIClient.Models;
using Common.Push;
using Common.Xamarin.User;
using Common.Xamarin.UserDialogs;
using DeviceCloud.Domain;
using Newtonsoft.Json;
using Refit;

namespace BridaRa.Services
{
    /// <summary>
    /// Signs in against the cloud and holds the token and the signed-in user.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        private readonly IDataAPI _api;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Stored only after a token is obtained, and read together with Token by
        /// UpdateLoggedInUserAsync, so that method needs a successful GetLoginTokenAsync first.
        /// </summary>
        private string _userName;

        public TokenVm Token { get; set; }

        public UserViewModel LoggedInUser { get; private set; }

        /// <summary>
        /// Set once DataService exists (it needs this service first); its device models are loaded
        /// after each sign-in.
        /// </summary>
        public IDataService DataService { get; set; }

        public AuthenticationService(IDataAPI api, IUserDialogs userDialogs)
        {
            _api = api;
            _userDialogs = userDialogs;
        }

        public async Task<bool> GetLoginTokenAsync(string username, string password)
        {
            try
            {
                Token = await _api.GetToken(new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "username", username },
                    { "password", password }
                });
            }
            catch (ApiException exception)
            {
                // FromContent may give null or a null description, and then the generic message is
                // shown instead of the server's text.
                var apiError = ApiError.FromContent(exception.Content);
                await _userDialogs.AlertAsync(apiError?.ErrorDescription ?? StringResources.ApiErrorMessage,
                    StringResources.ApiErrorTitle, StringResources.Ok);
                return false;
            }

            _userName = username;
            await UpdateLoggedInUserAsync();
            await DataService.UpdateDeviceModelsAsync();
            // Push registration uses LoggedInUser.Id, so it has to come after the user load; with
            // no PushService a completed task is awaited, so sign-in still succeeds.
            await (PushService.Current?.NotificationHubService.UpdateLoggedInUser(LoggedInUser.Id) ?? Task.CompletedTask);
            return true;
        }

        public void RequestPasswordReset(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                _userDialogs.Alert(StringResources.EmailError, StringResources.GeneralErrorTitle);
                return;
            }

            // Not awaited, so the method returns before the request finishes; the e-mail is sent
            // trimmed.
            _userDialogs.HandleRequestsAsync(RequestLoadingIndicator.None,
                () => _api.RequestPasswordReset(new PasswordResetVm { Email = email.Trim(), UiType = UiType.BridaRa }));
        }

        public async Task UpdateLoggedInUserAsync()
        {
            LoggedInUser = (await _api.GetUserByUsername(_userName, Token.AccessToken)).ToViewModel();
        }
    }
}
