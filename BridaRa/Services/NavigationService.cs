/*
 * Central page router. It builds each page with its view model and the shared services that it
 * receives in its constructor. Top-level menu destinations go through ChangeMasterTab, which saves
 * the tab index, ensures a master-detail main page exists and puts the page in a fresh navigation
 * page as its detail. Detail destinations are pushed onto that navigation page. So pushing and
 * popping work only after some tab method has run, because login replaces the main page and leaves
 * no master-detail page.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.Push;
using Common.Xamarin.Device;
using Common.Xamarin.Device.Alarm;
using Common.Xamarin.Trip;
using Common.Xamarin.User;
using Common.Xamarin.User.Location;
using Plugin.Permissions;
using nexus.protocols.ble;
using BridaRa.Models;
using BridaRa.ViewModels;
using BridaRa.Views;
using Xamarin.Forms;

namespace BridaRa.Services
{
    public class NavigationService
    {
        private readonly Application _application;
        private readonly IAuthenticationService _authenticationService;
        private readonly IUserDialogs _userDialogs;
        private readonly IUserService _userService;
        private readonly ILocalSettingsService _localSettingsService;
        private readonly IDataService _dataService;
        private readonly IBluetoothLowEnergyAdapter _bleAdapter;

        /// <summary>
        /// The cast yields null when the main page is not a TLMasterDetailPage, for example while
        /// the login page is shown.
        /// </summary>
        private MasterDetailPage MasterDetailPage => _application.MainPage as TLMasterDetailPage;
        /// <summary>
        /// This is null unless the master-detail detail is a NavigationPage. In that case PopAsync,
        /// PushAsync and PopToRootAsync throw a NullReferenceException.
        /// </summary>
        private NavigationPage DetailNavigationPage => MasterDetailPage?.Detail as NavigationPage;

        public NavigationService(
            Application application,
            IAuthenticationService authenticationService,
            IUserDialogs userDialogs,
            IUserService userService,
            ILocalSettingsService localSettingsService,
            IDataService dataService,
            IBluetoothLowEnergyAdapter adapter
        )
        {
            _bleAdapter = adapter;
            _application = application;
            _authenticationService = authenticationService;
            _userDialogs = userDialogs;
            _userService = userService;
            _dataService = dataService;
            _localSettingsService = localSettingsService;
        }

        private void SetSelectedIndex(int index)
        {
            _localSettingsService.SelectedTabIndex = index;
        }

        /// <summary>
        /// Saves the index before swapping pages, so the stored tab always matches the last
        /// requested tab.
        /// </summary>
        private void ChangeMasterTab(Page page, int index)
        {
            SetSelectedIndex(index);

            // Reuses the current master-detail page if there is one, so the menu is created only
            // when coming from outside it, such as after login.
            MasterDetailPage masterDetail = MasterDetailPage ?? new TLMasterDetailPage(new TLMasterDetailPageViewModel(_authenticationService), this, _localSettingsService);
            // A new NavigationPage replaces the whole detail stack, so any pages pushed under the
            // previous tab are dropped.
            masterDetail.Detail = new NavigationPage(page);
            _application.MainPage = masterDetail;
        }

        public void GoToLogin()
        {
            LoginPageXaml loginPage = new LoginPageXaml(new LoginPageViewModel(this, _authenticationService, _localSettingsService, _userDialogs));
            _application.MainPage = loginPage;
        }

        public void GoToDevices()
        {
            DevicesPage page = new DevicesPage(new DevicesPageViewModel(_dataService, _userDialogs), _authenticationService, _dataService, this, _userDialogs);
            // Tab indices run 0 to 7 in menu order: devices 0, inactive devices 1, Bluetooth 2,
            // trips 3, locations 4, users 5, reports 6 and about 7.
            ChangeMasterTab(page, 0);
        }

        public void GoToInactiveDevices()
        {
            InactiveDevicesPage page = new InactiveDevicesPage(new InactiveDevicesPageViewModel(this, _userDialogs, _dataService), _dataService, this, _userDialogs);
            ChangeMasterTab(page, 1);
        }

        public void GoToBluetoothPage()
        {
            // Without an adapter it shows an alert and stays on the current tab. Neither the saved
            // index nor the page changes.
            if (_bleAdapter == null)
            {
                _userDialogs.AlertAsync(StringResources.NavigationService_ProblemWithBluetooth_Message, StringResources.NavigationService_ProblemWithBluetooth_Title, StringResources.Ok);
                return;
            }

            BluetoothDeviceScanningPage page = new BluetoothDeviceScanningPage(
                new BluetoothDeviceScanningPageViewModel(this, _dataService, CrossPermissions.Current, _bleAdapter, _userDialogs));
            ChangeMasterTab(page, 2);
        }

        public void GoToTrips()
        {
            TripsPage page = new TripsPage(new TripsPageViewModel(this, _userDialogs, _dataService));
            ChangeMasterTab(page, 3);
        }

        public void GoToLocation()
        {
            LocationsPage page = new LocationsPage(new LocationsPageViewModel(_authenticationService, this, _userService, _dataService, _userDialogs), _authenticationService);
            ChangeMasterTab(page, 4);
        }

        public void GoToUsers()
        {
            UsersPage page = new UsersPage(new UsersPageViewModel(_authenticationService, this, _userService, _userDialogs), _authenticationService);
            ChangeMasterTab(page, 5);
        }

        public void GoToReports()
        {
            // The tab version passes no device to the view model, while GoToReportsAsync pushes
            // the same page scoped to one device.
            ReportsPage page = new ReportsPage(new ReportsPageViewModel(this, _userDialogs, _dataService, _authenticationService, null));
            ChangeMasterTab(page, 6);
        }
        
        public Task GoToReportsAsync(DeviceViewModel device)
        {
            var page = new ReportsPage(new ReportsPageViewModel(this, _userDialogs, _dataService, _authenticationService, device));
            return PushAsync(page);
        }

        public void GoToAbout()
        {
            AboutPage page = new AboutPage(new AboutPageViewModel());
            ChangeMasterTab(page, 7);
        }

        public Task GoToDeviceAlarmCommentsAsync(DeviceAlarmViewModel deviceAlarm)
        {
            CommentsPage page = new CommentsPage(new CommentsPageViewModel(deviceAlarm, _authenticationService, this, _dataService, _userDialogs));
            return PushAsync(page);
        }

        public Task GoToDeviceInfoAsync(DeviceViewModel device)
        {
            DeviceInfoTabbedPage page = new DeviceInfoTabbedPage(new DeviceInfoTabbedPageViewModel(device, this, _userDialogs, _dataService, _authenticationService));
            return PushAsync(page);
        }

        public async Task<QRDeviceViewModel> GoToQRAsync()
        {
            var page = new QRPage();

            // The page is pushed first, and the result comes from the page once the user finishes
            // with it.
            await PushAsync(page);

            return await page.GetDevicesAsync();
        }

        public Task GoToAddEditLocationAsync(LocationItem locationItem)
        {
            AddEditLocationPage addEditPage = new AddEditLocationPage(new AddEditLocationPageViewModel(locationItem, this, _authenticationService, _userService, _userDialogs, _dataService));
            return PushAsync(addEditPage);
        }

        public Task GoToTripInfoAsync(TripViewModel trip)
        {
            TripInfoTabbedPage page = new TripInfoTabbedPage(new TripInfoTabbedPageViewModel(_authenticationService, this, _dataService, _userDialogs, trip));
            return PushAsync(page);
        }

        public Task GoToAddEditUserAsync(UserViewModel user)
        {
            AddEditUserPage page = new AddEditUserPage(new AddEditUserPageViewModel(_authenticationService, this, _userService, _userDialogs, _dataService, user));
            return PushAsync(page);
        }

        public Task GoToBluetoothTripUploadAsync(BluetoothService bluetoothService, BlePeripheralViewModel blePeripheral)
        {
            BluetoothTripUploadPage page = new BluetoothTripUploadPage(new BluetoothTripUploadPageViewModel(this, _authenticationService, _dataService, _userDialogs, bluetoothService, blePeripheral), _authenticationService);
            return PushAsync(page);
        }

        public Task GoToTripReportAsync(TripViewModel trip)
        {
            TripReportPage page = new TripReportPage(new TripReportPageViewModel(_authenticationService, this, _userDialogs, _dataService, trip));
            return PushAsync(page);
        }

        public Task GoToBleDeviceDetailAsync(BlePeripheralViewModel blePeripheral, BluetoothService bluetoothService)
        {
            BleDeviceDetailPage page = new BleDeviceDetailPage(new BleDeviceDetailPageViewModel(this, _userDialogs, bluetoothService, blePeripheral));
            return PushAsync(page);
        }

        public Task GoToAddDeviceAsync()
        {
            AddDevicePage page = new AddDevicePage(new AddDeviceViewModel(_dataService, this, _userDialogs), this);
            return PushAsync(page);
        }

        public Task GoToAddDeviceAdditionalSettingsAsync(AddDeviceViewModel viewModel)
        {
            // Reuses the caller's view model, so settings edited here land on the same
            // AddDeviceViewModel as the add-device page.
            AddDeviceAdditionalSettingsPage page = new AddDeviceAdditionalSettingsPage(viewModel, _userDialogs);
            return PushAsync(page);
        }
        
        public Task LogoutAsync()
        {
            // Stored credentials and tab index are cleared before the login page replaces the
            // master-detail page.
            _localSettingsService.DeleteAll();

            GoToLogin();
            // Passing null clears the logged-in user on the notification hub. The returned task is
            // that call, so awaiting logout waits for it.
            return PushService.Current.NotificationHubService.UpdateLoggedInUser(null);
        }

        public Task PopAsync()
        {
            return DetailNavigationPage.PopAsync();
        }

        private Task PushAsync(Page page)
        {
            return DetailNavigationPage.PushAsync(page);
        }

        public void PopToRootAsync()
        {
            // The pop task is discarded, so callers cannot await the pop finishing.
            DetailNavigationPage.PopToRootAsync();
        }
    }
}
