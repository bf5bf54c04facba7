/*
 * Shows the detail screen for one BLE device; the view model passed to the constructor is kept,
 * and its disconnect command runs when the page leaves the screen.
 */
using BridaRa.Helper;
using BridaRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
    public partial class BleDeviceDetailPage : ContentPage
    {
        private BleDeviceDetailPageViewModel ViewModel;

        public BleDeviceDetailPage(BleDeviceDetailPageViewModel vm)
        {
            this.WireViewModel(vm);
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            Padding = new Thickness(0, 20, 0, 0);
            ViewModel = this.BindingContext as BleDeviceDetailPageViewModel;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This runs on every disappearance, including when another page is pushed on top, so
            // returning to this page leaves the device disconnected.
            ViewModel.DisconnectCommand.Execute(null);
        }
    }
}
