/*
 * Shows a list of locations and passes user actions to the view model's commands: admins get an
 * Add toolbar button, tapping a row selects that location, and each appearance clears the
 * selection and reloads the list when a shared flag asks for it.
 */
using BridaRa.Helper;
using BridaRa.Models;
using BridaRa.ViewModels;
using Xamarin.Forms;

using BridaRa.Services;

namespace BridaRa.Views
{
	public partial class LocationsPage : ContentPage
	{
        private LocationsPageViewModel ViewModel => BindingContext as LocationsPageViewModel;

		public LocationsPage (LocationsPageViewModel vm, IAuthenticationService authenticationService)
		{
            this.WireViewModel(vm);

            InitializeComponent();

            Title = "Locations";

			Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, true);
			Padding = new Thickness(0, 0, 0, 0);

            // The toolbar is built once in the constructor, so the Add button stays as it was set
            // here for the life of the page.
            if(authenticationService.LoggedInUser.IsAdmin)
            {
                var addButton = new ToolbarItem("Add", "ic_add.png", HandleActionAddNewLocation, ToolbarItemOrder.Default)
                {
                    AutomationId = "Button_GoToAddNewLocation"
                };

                ToolbarItems.Add(addButton);
            }

            LocationList.ItemSelected += OnItemSelected;
		}

        void HandleActionAddNewLocation()
        {
            ViewModel.AddNewLocation.Execute(new LocationItem());
        }

		void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Setting SelectedItem to null in OnAppearing raises this event with null, which is
			// ignored here.
			if (e.SelectedItem != null)
			{
                ViewModel.SelectLocation.Execute((LocationItem)e.SelectedItem);
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			LocationList.SelectedItem = null;

			if (RefreshHelpers.NeedToRefreshLocationsList)
			{
                ViewModel.RefreshCommand.Execute(null);
				// Resetting the shared flag means later appearances skip the reload until
				// something sets it again.
				RefreshHelpers.NeedToRefreshLocationsList = false;
			}
		}
	}
}
