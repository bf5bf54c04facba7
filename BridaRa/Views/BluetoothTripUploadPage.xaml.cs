/*
 * Collects a trip name and a selected location, then starts an upload through the view model. The
 * constructor resets the shared CachedTrip.Trip for the logged-in account, and the Next handler
 * validates input, stores the location Id on that trip, then runs StartUploadingDataCommand.
 */
using System;
using BridaRa.ViewModels;
using BridaRa.Services;
using Xamarin.Forms;
using BridaRa.Helper;
using Common.Xamarin.User.Location;
using Common.Xamarin.Trip;

namespace BridaRa.Views
{
    public partial class BluetoothTripUploadPage : ContentPage
    {
        private BluetoothTripUploadPageViewModel ViewModel => BindingContext as BluetoothTripUploadPageViewModel;
        public BluetoothTripUploadPage(BluetoothTripUploadPageViewModel vm, IAuthenticationService authenticationService)
        {
            this.WireViewModel<BluetoothTripUploadPageViewModel>(vm);
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {

            }

            // Each page instance starts a fresh cached trip, and LoggedInUser must be non-null
            // here.
            CachedTrip.Trip = new TripViewModel();
            CachedTrip.Trip.AccountId = authenticationService.LoggedInUser.AccountId;
            NavigationPage.SetHasNavigationBar(this, true);
            Padding = new Thickness(0, 0, 0, 0);

            LocationsList.ItemSelected += (sender, e) =>
            {
                // Dismisses the name entry's keyboard once a location is picked.
                tripNameEntry.Unfocus();
            };

            NextButton.Clicked += (sender, e) =>
            {
                if (string.IsNullOrWhiteSpace(tripNameEntry.Text))
                {
                    DisplayAlert(StringResources.GeneralErrorTitle, "Enter trip name first!", "OK");
                    return;
                }

                if(LocationsList.SelectedItem == null)
                {
                    DisplayAlert(StringResources.GeneralErrorTitle, "Select a location first!", "OK");
                    return;
                }

                // Throws InvalidCastException if list items are not LocationViewModel.
                var location = (LocationViewModel)LocationsList.SelectedItem;

                CachedTrip.Trip.LocationId = location.Id;
                ViewModel?.StartUploadingDataCommand.Execute(null);
            };
        }
    }
}
