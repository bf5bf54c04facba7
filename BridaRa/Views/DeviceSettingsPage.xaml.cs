/*
 * Forwards taps on device settings rows to the view model taken from BindingContext, wiring the
 * view model before the XAML components are built.
 */
using System;

using Xamarin.Forms;

using Acr.UserDialogs;
using Common.Xamarin.UserDialogs;
using BridaRa.Helper;
using BridaRa.ViewModels;

namespace BridaRa.Views
{
    public partial class DeviceSettingsPage : ContentPage
    {
        readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Evaluated on each access; the cast yields null if BindingContext is not a
        /// DeviceSettingsPageViewModel.
        /// </summary>
        private DeviceSettingsPageViewModel ViewModel => BindingContext as DeviceSettingsPageViewModel;

        public DeviceSettingsPage(DeviceSettingsPageViewModel vm, IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs;
            this.WireViewModel(vm);
            InitializeComponent();
        }

        /// <summary>
        /// As an async void handler, any exception from ActivateDeviceAsync is not caught here.
        /// </summary>
        async void OnActivateTapped(object sender, EventArgs e)
        {
            await ViewModel.ActivateDeviceAsync();
        }

        void OnLocationsTapped(object sender, EventArgs e)
        {
            ViewModel.ShowLocationsCommand.Execute(null);
        }

        void OnPredecessorsTapped(object sender, EventArgs e)
        {
            ViewModel.ShowPredecessorCandidatesCommand.Execute(null);
        }

        void OnLoggingIntervalsTapped(object sender, EventArgs e)
        {
            ViewModel.ShowLoggingIntervalCommand.Execute(null);
        }

        void OnTimeZoneTapped(object sender, EventArgs e)
        {
            // Taps are ignored unless SaveCancelVisible is true.
            if (!ViewModel.SaveCancelVisible) return;

            // Only the chosen index is stored; the time zone string passed to the callback is
            // discarded.
            _userDialogs.TimeZoneActionSheet((index, timeZoneString) => { ViewModel.TimeZone = index; });
        }
    }
}
