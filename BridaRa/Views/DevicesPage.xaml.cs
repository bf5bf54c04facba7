/*
 * Shows a device list page that receives its view model and services through the constructor,
 * binds the view model, builds the XAML, and may add a toolbar item for adding devices. Tapping a
 * device entry loads the full device by serial number inside the dialog service's request handler
 * with a cloud loading indicator, then navigates to that device's info page.
 */
using Acr.UserDialogs;
using Common.Xamarin;
using Common.Xamarin.Device;
using Common.Xamarin.UserDialogs;
using BridaRa.Helper;
using BridaRa.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesPage
    {
        readonly IDataService _dataService;

        readonly NavigationService _navigationService;

        readonly IUserDialogs _userDialogs;

        /// <summary>
        /// The as cast yields null whenever BindingContext holds any other type.
        /// </summary>
        ViewModels.DevicesPageViewModel ViewModel => BindingContext as ViewModels.DevicesPageViewModel;

        public DevicesPage(
            ViewModels.DevicesPageViewModel vm,
            IAuthenticationService authenticationService,
            IDataService dataService,
            NavigationService navigationService,
            IUserDialogs userDialogs)
        {
            _dataService = dataService;
            _navigationService = navigationService;
            _userDialogs = userDialogs;

            // Wires the view model before InitializeComponent, so it is in place when the XAML is
            // built.
            this.WireViewModel(vm);
            InitializeComponent();
            this.TryCreateAddDevicesToolbarItem(authenticationService, navigationService);
        }

        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            IsBusy = true;

            // Taps on items of any other type do no loading or navigation.
            if (e.Item is DeviceViewModel deviceSummaryObject)
            {
                await _userDialogs.HandleRequestsAsync(RequestLoadingIndicator.Cloud, async () =>
                {
                    // The tapped entry supplies only the serial number; the full device comes from
                    // the data service.
                    var device = await _dataService.GetDevice(deviceSummaryObject.SerialNumber);

                    await _navigationService.GoToDeviceInfoAsync(device);
                });
            }

            // Reached after the awaited load and navigation complete, or right away when the
            // tapped item is not a device.
            IsBusy = false;
        }
    }
}
