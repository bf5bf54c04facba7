using Common.Xamarin;
using BridaRa.Models;
using BridaRa.ViewModels;
using Xamarin.Forms;

namespace BridaRa.Views
{
    public partial class DeviceSettingsPage : ContentPage
    {
        /// <summary>
        /// Returns the view model's authentication service typed as object, so callers see no
        /// service members.
        /// </summary>
        private static object xx(DeviceSettingsPageViewModel b) {return b.AuthenticationService;}
        /// <summary>
        /// Dereferences AuthenticationService, so a null service throws NullReferenceException
        /// here.
        /// </summary>
        private static object xy(DeviceSettingsPageViewModel b) {return b.AuthenticationService.LoggedInUser;}
    }
}
