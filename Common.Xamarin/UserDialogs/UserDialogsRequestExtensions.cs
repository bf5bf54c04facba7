using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.DeviceCloud.APIClient.Models;
using Common.Xamarin.TimeZone;
using Refit;

namespace Common.Xamarin.UserDialogs
{
    public static class UserDialogsRequestExtensions
    {
        private const string ApiErrorTitle = "Server Error";
        private const string ApiErrorMessage = "The server could not complete the request.";
        private const string GeneralErrorTitle = "Error";
        private const string GeneralErrorMessage = "Something went wrong. Please try again.";

        /// <summary>
        /// Runs <paramref name="request"/> under the loading indicator asked for. A failure is
        /// reported in an alert and not rethrown: an API error shows the server's ErrorDescription
        /// when its body carries one, any other error a general message.
        /// </summary>
        public static async Task HandleRequestsAsync(this IUserDialogs userDialogs,
            RequestLoadingIndicator loadingIndicator, Func<Task> request)
        {
            string errorTitle = null;
            string errorMessage = null;

            var loading = loadingIndicator == RequestLoadingIndicator.None ? null : userDialogs.Loading();
            try
            {
                await request();
            }
            catch (ApiException apiException)
            {
                errorTitle = ApiErrorTitle;
                errorMessage = ErrorDescriptionOf(apiException) ?? ApiErrorMessage;
            }
            catch (Exception)
            {
                errorTitle = GeneralErrorTitle;
                errorMessage = GeneralErrorMessage;
            }
            finally
            {
                loading?.Dispose();
            }

            if (errorMessage != null)
            {
                await userDialogs.AlertAsync(errorMessage, errorTitle, "OK");
            }
        }

        /// <summary>
        /// Offers the device cloud's time zones; the callback gets the picked index and its name.
        /// </summary>
        public static void TimeZoneActionSheet(this IUserDialogs userDialogs, Action<int, string> onSelected)
        {
            var config = new ActionSheetConfig
            {
                Title = "Select a Time Zone"
            };

            for (var i = 0; i < DeviceCloudTimeZone.TimeZones.Count; i++)
            {
                var index = i;
                var timeZone = DeviceCloudTimeZone.TimeZones[i];
                config.Add(timeZone, () => onSelected(index, timeZone));
            }

            config.SetCancel("Cancel");

            userDialogs.ActionSheet(config);
        }

        private static string ErrorDescriptionOf(ApiException apiException)
        {
            if (!apiException.HasContent)
            {
                return null;
            }

            var apiError = ApiError.FromContent(apiException.Content);
            return string.IsNullOrWhiteSpace(apiError?.ErrorDescription) ? null : apiError.ErrorDescription;
        }
    }
}
