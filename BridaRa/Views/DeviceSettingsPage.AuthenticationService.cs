/*
 * Reads the view model's authentication service and its logged-in user, returning each as an
 * untyped object.
 */
using Common.Xamarin;
using BridaRa.Models;
using BridaRa.ViewModels;
using Xamarin.Forms;

namespace BridaRa.Views
{
    public partial class DeviceSettingsPage : ContentPage
    {
        private static object GetAuthenticationService(DeviceSettingsPageViewModel viewModel) {return viewModel.AuthenticationService;}
        /// <summary>
        /// A null AuthenticationService throws NullReferenceException here instead of yielding
        /// null.
        /// </summary>
        private static object GetLoggedInUser(DeviceSettingsPageViewModel viewModel) {return viewModel.AuthenticationService.LoggedInUser;}
    }
}
