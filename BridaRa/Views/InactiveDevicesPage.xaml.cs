/*
 * Shows inactive devices, and when one is tapped, loads that device's full record by serial number
 * behind a loading indicator. It then opens the device's info page and warns that the data may be
 * outdated.
 */
using System;
using Acr.UserDialogs;
using Common.Xamarin.UserDialogs;
using BridaRa.Helper;
using BridaRa.Services;
using BridaRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InactiveDevicesPage : ContentPage
    {
        private readonly IDataService _dataService;
        private readonly NavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;
        
        private InactiveDevicesPageViewModel ViewModel => BindingContext as InactiveDevicesPageViewModel;

        public InactiveDevicesPage(
            InactiveDevicesPageViewModel vm,
            IDataService dataService,
            NavigationService navigationService,
            IUserDialogs userDialogs)
        {
            
            _dataService = dataService;
            _navigationService = navigationService;
            _userDialogs = userDialogs;

            this.WireViewModel(vm);

            InitializeComponent();
        }

        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The list's items must be DeviceViewModel instances, and only the serial number is
            // read from this summary.
            var deviceSummaryObject = (Common.Xamarin.Device.DeviceViewModel) e.Item;

            await _userDialogs.HandleRequestsAsync(
                RequestLoadingIndicator.Show,
                async () =>
                {
                    // The tapped summary is not passed on; the full device is fetched again using
                    // its serial number.
                    var device = await _dataService.GetDevice(deviceSummaryObject.SerialNumber);

                    await _navigationService.GoToDeviceInfoAsync(device);
                    // The alert is not awaited, so the request delegate finishes without waiting
                    // for the user to dismiss it.
                    _userDialogs.AlertAsync("The data shown might be outdated", "Inactive device warning");
                });
        }
    }
}
