/*
 * Code-behind for the users list page, which forwards the add toolbar button and list taps to
 * view-model commands. The Add button is shown only to admins whose account is above the Basic
 * service level. On each appearance it clears the selection and refreshes when a shared flag is
 * set.
 */
using Common.Xamarin.User;
using DeviceCloud.Domain;

using BridaRa.Helper;
using BridaRa.Services;
using BridaRa.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class UsersPage : ContentPage
    {
        UsersPageViewModel ViewModel => BindingContext as UsersPageViewModel;
        public UsersPage(UsersPageViewModel vm, IAuthenticationService authenticationService)
        {
            this.WireViewModel(vm);
            InitializeComponent();
            Padding = new Thickness(0, 0, 0, 0);
            //only administrators above the basic service level can add users
            if(authenticationService.LoggedInUser.IsAdmin && authenticationService.LoggedInUser.Account.ServiceLevel!=ServiceLevel.Basic)
            {
                ToolbarItems.Add(new ToolbarItem("Add", "ic_add.png", HandleActionAddNewUser, ToolbarItemOrder.Default, 0) { AutomationId = "Button_GoToAddUser" });
            
            }
         
        }

        void HandleActionAddNewUser()
        {
            ViewModel.AddNewUser.Execute(null);

        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection in OnAppearing raises this event with null, which is ignored.
            if (e.SelectedItem != null)
            {
                ViewModel.SelectUser.Execute((UserViewModel)e.SelectedItem);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clearing the selection lets the same row be tapped again after returning to this
            // page.
            this.UsersList.SelectedItem = null;

            if (RefreshHelpers.NeedToRefreshUsersList)
            {
                ViewModel.RefreshCommand.Execute(null);
                // Reset after refreshing so later appearances skip reloading until the flag is set
                // again.
                RefreshHelpers.NeedToRefreshUsersList = false;
            }
        }
    }
}
