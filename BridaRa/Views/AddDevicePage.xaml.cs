/*
 * Code-behind for the add-device page: it wires the page to its view model and forwards taps to
 * that view model or to navigation, copying QR scan results into the device being edited.
 */
using System;
using BridaRa.Helper;
using BridaRa.Services;
using BridaRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddDevicePage : ContentPage
    {
        private readonly NavigationService _navigationService;

        /// <summary>
        /// Read from BindingContext on each access rather than stored, so handlers act on whatever
        /// context is current.
        /// </summary>
        private AddDeviceViewModel ViewModel => BindingContext as AddDeviceViewModel;

        public AddDevicePage(AddDeviceViewModel viewModel, NavigationService navigationService)
        {
            _navigationService = navigationService;
            this.WireViewModel(viewModel);

            InitializeComponent();
        }

        private async void OnQrCodeTapped(object sender, EventArgs e)
        {
            QRDeviceViewModel qrViewModel = await _navigationService.GoToQRAsync();

            // A null result from the QR page leaves the device fields unchanged.
            if (qrViewModel == null)
            {
                return;
            }

            // Copies the scanned serial number and key into the device being added.
            ViewModel.Device.SerialNumber = qrViewModel.SerialNumber;
            ViewModel.Device.DeviceKey = qrViewModel.DeviceKey;
        }

        private void OnPredecessorsTapped(object sender, EventArgs e)
        {
            ViewModel.DisplayPredecessorPicker();
        }

        private async void OnContinueTapped(object sender, EventArgs e)
        {
            await ViewModel.ContinueAsync();
        }
    }
}
