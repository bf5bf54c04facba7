/*
 * Finds Bluetooth LE devices and lets the user connect to one. On Android a scan first checks
 * location permission, then turns the adapter on if it is off. It then fills FoundDevices, either
 * by replacing the collection with the scan's results or by adding devices announced over
 * MessagingCenter while the page is shown. Choosing a device opens a connection through the static
 * BluetoothService and stores the peripheral in static SelectedPeripheral. The user then picks
 * configuration or upload, and the same service instance goes with them to the next page.
 * OnNavigatedTo's subscriptions are removed again by OnNavigatedFrom.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Common.Xamarin.Utils;
using nexus.protocols.ble;
using Plugin.Permissions.Abstractions;
using BridaRa.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BridaRa.ViewModels
{
    /// <summary>
    /// view model for the bluetooth device scanning page
    /// </summary>
    public class BluetoothDeviceScanningPageViewModel : BaseViewModel
    {
        private readonly NavigationService _navigationService;
        private readonly Plugin.Permissions.Abstractions.IPermissions _permissions;
        private readonly IDataService _dataService;
        private readonly IUserDialogs _acrDialogs;
        /// <summary>
        /// Static and overwritten by every constructor call, so all instances and the pages
        /// navigated to share the most recently created service.
        /// </summary>
        public static BluetoothService _bluetoothService;

        /// <summary>
        /// m_scanCancel is the Cancel Token used to cancel scanning for bluetooth devices
        /// </summary>
        protected System.Threading.CancellationTokenSource m_scanCancel;

        /// <summary>
        /// this is where the selected BlePeripheralViewModel will be stored when you connect to a selected device
        /// </summary>
        public static BlePeripheralViewModel SelectedPeripheral;

        private const int CONNECTION_TIMEOUT_SECONDS = 15;

        private bool _showNoDevicesFound;
        private BleGattCharacteristicViewModel _readingCharacteristic;
        private BleGattCharacteristicViewModel _configInfoCharacteristic;
        private BleGattServiceViewModel _bleCustomService;
        private bool m_isScanning;
        private bool _showDeviceConfigurationScreen;
        private bool _isRefreshing;
        private ObservableCollection<BlePeripheralViewModel> _foundDevices;

        /// <summary>
        /// Instantiate the BluetoothDeviceScanningPageViewModel view model 
        /// </summary>
        public BluetoothDeviceScanningPageViewModel(NavigationService navigationService, IDataService dataService, IPermissions permissions,
            IBluetoothLowEnergyAdapter bleAdapter, IUserDialogs acrDialogs) 
        {
            _navigationService = navigationService;
            _acrDialogs = acrDialogs;
            _permissions = permissions;
            _dataService = dataService;

            FoundDevices = new ObservableCollection<BlePeripheralViewModel>();

            // The service is built here from the injected adapter, replacing whatever service an
            // earlier instance stored in the static field.
            _bluetoothService = new BluetoothService(bleAdapter);

            // Scans last 10 seconds, the same duration pull-to-refresh uses; this command does not
            // set IsRefreshing.
            ScanForDevicesCommand = new Command(async () => await StartScan(10));
            ConnectToDeviceCommand = new Command<BlePeripheralViewModel>(OpenConnection);
            PullToRefreshCommand = new Command(DoPullToRefresh);
        }

        /// <summary>
        /// Async void because a command invokes it. A failure to connect or in the action sheet is
        /// caught below and shown as an alert, and IsBusy is reset in finally on every path.
        /// </summary>
        private async void OpenConnection(BlePeripheralViewModel peripheral)
        {
            IsBusy = true;

            try
            {

                // Disposing the loading dialog hides it once the connection attempt ends, before
                // the action sheet opens.
                using (_acrDialogs.Loading())
                {
                    SelectedPeripheral = await _bluetoothService.OpenConnection(peripheral);
                }

                // The scan list is emptied as soon as the connection succeeds, whatever the user
                // chooses next.
                FoundDevices.Clear();

                string result = await _acrDialogs.ActionSheetAsync("What would you like to do?", "Cancel",
                                    null, null, new[]
                                        {
                                            "Configure Device",
                                            "Upload Device Data",
                                        });
                // ActionSheetAsync returns the tapped button's text, so each case must match an
                // option string exactly. Cancel or dismissal falls through to default.
                switch (result)
                {
                    case "Configure Device":
                        // The navigation helpers are async void and are not awaited, so IsBusy is
                        // reset while navigation may still be running.
                        NavigateToDeviceConfiguration(SelectedPeripheral);
                        break;
                    case "Upload Device Data":
                        NavigateToUploadDeviceData(SelectedPeripheral);
                        break;
                    default:
                        //clean up connections
                        FoundDevices.Clear();
                        // Nothing was chosen, so the connection just opened is closed and the user
                        // stays on the scan page.
                        await _bluetoothService.CloseConnection();
                        break;
                }
            }
            catch (Exception)
            {
                FoundDevices.Clear();
                // The alert is awaited inside the catch, so IsBusy stays true until the user
                // dismisses it.
                await _acrDialogs.AlertAsync("Please try again.", "Connection Error");
            }
            finally
            {
                IsBusy = false;
            }

        }

        private async void NavigateToUploadDeviceData(BlePeripheralViewModel blePeripheral)
        {
            // The service holding the open connection is passed along. The argument order here is
            // service then peripheral, the reverse of the configuration call below.
            await _navigationService.GoToBluetoothTripUploadAsync(_bluetoothService, blePeripheral);
        }

        private async void NavigateToDeviceConfiguration(BlePeripheralViewModel blePeripheral)
        {
            await _navigationService.GoToBleDeviceDetailAsync(blePeripheral, _bluetoothService);
        }

        public ICommand ScanForDevicesCommand { get; }

        public Command<BlePeripheralViewModel> ConnectToDeviceCommand { get; }

        public Command RefreshCommand { get; }

        public Command PullToRefreshCommand { get; }

        /// <summary>
        /// When permission is denied, the check runs a second time, which on Android prompts again.
        /// For example: the first prompt is denied and the second granted, so StartScan restarts
        /// and its third check finds the permission already granted. Two denials end in the alert.
        /// </summary>
        private async Task StartScan(int seconds)
        {
            var hasLocationPermissions = await IsLocationPermissionsGranted();

            // The ScanForDevicesCommand is bound to e.g. pull to refresh or a toolbar item so this could be triggered
            // again accidentally while the permission dialog is still open
            if (hasLocationPermissions)
            {
                // The adapter is checked again after the toggle, because the toggle may leave it
                // off; in that case the user is told to enable it.
                if (_bluetoothService.IsBluetoothAdapterEnabled() == false)
                {
                    await _bluetoothService.ToggleBluetoothAdapter(true);
                }

                if (_bluetoothService.IsBluetoothAdapterEnabled())
                {
                    var filteredDevices = await _bluetoothService.StartScan(seconds);
                    // The old collection is cleared, then the property is pointed at the
                    // collection the service returned, so bindings switch to the new list.
                    FoundDevices.Clear();
                    FoundDevices = filteredDevices;

                    // An empty result sets the flag to true; one or more devices set it to false.
                    ShowNoDevicesFound = !filteredDevices.Any();

                } 
                else //if the bluetooth adapter is still off, alert the user
                {
                    await _acrDialogs.AlertAsync(
                        StringResources.Bluetooth_EnableBluetooth_Message,
                        StringResources.Bluetooth_EnableBluetooth_Title,
                        StringResources.Ok);
                }
            }
            else if (await IsLocationPermissionsGranted())
            {
                await StartScan(seconds);
            }
            else
            {
                await _acrDialogs.AlertAsync("Please enable Location Permission", StringResources.GeneralErrorTitle, "Dismiss");
            }
        }

        /// <summary>
        /// Non-Android platforms return true without asking. On Android an existing grant is
        /// returned at once, otherwise the permission is requested. Any exception from the
        /// permission plugin yields true, so scanning goes ahead.
        /// </summary>
        private async Task<bool> IsLocationPermissionsGranted()
        {
            if (Device.RuntimePlatform != "Android")
            {
                return true;
            }

            try
            {
                var status = await _permissions.CheckPermissionStatusAsync(Permission.Location);
                if (status == PermissionStatus.Granted)
                {
                    return true;
                }

                var request = await _permissions.RequestPermissionsAsync(new[] { Permission.Location });
                // The result dictionary is indexed by the one permission that was requested.
                return request[Permission.Location] == PermissionStatus.Granted;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <inheritdoc />
        public override async void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // Skips starting a scan when a pull-to-refresh scan is already running.
            if (!IsRefreshing)
            {
                // DoPullToRefresh is async void, so the subscriptions below are registered while
                // the scan is still running.
                PullToRefreshCommand.Execute(null);
            }

            // Each announced device is appended to whatever collection FoundDevices points to at
            // that moment. When the scan finishes, StartScan replaces that collection with its own
            // results.
            MessagingCenter.Subscribe<string, BlePeripheralViewModel>(
                "BleService", "DeviceFound", (sender, device) => { FoundDevices.Add(device); });

            // The alert is not awaited, and the sender string is used as its title.
            MessagingCenter.Subscribe<string, string>("BleService", "BleError",
                (sender, message) =>
                { _acrDialogs.AlertAsync(message, sender); });
        }

        /// <inheritdoc />
        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();
            // The type arguments and message names must match the Subscribe calls exactly, or the
            // handlers stay registered after leaving the page.
            MessagingCenter.Unsubscribe<string, string>("BleService", "BleError");
            MessagingCenter.Unsubscribe<string, BlePeripheralViewModel>("BleService", "DeviceFound");
            FoundDevices.Clear();
        }

        private async void DoPullToRefresh()
        {
            // Hides the empty-results message while a new scan runs; StartScan sets it again from
            // the results.
            ShowNoDevicesFound = false;

            // Stays true for the whole scan, including any permission prompts or alerts, which
            // makes OnNavigatedTo skip a second scan meanwhile.
            IsRefreshing = true;

            await StartScan(10);

            IsRefreshing = false;
        }

        /// <summary>
        /// Boolean flag to determine to show No Devices Found 
        /// </summary>
        public bool ShowNoDevicesFound
        {
            get => _showNoDevicesFound;
            set => SetProperty(ref _showNoDevicesFound, value);
        }

        /// <summary>
        /// BleGattCharacteristicViewModel currently being used to read tempuratures from file
        /// </summary>
        public BleGattCharacteristicViewModel ReadingCharacteristic
        {
            get => _readingCharacteristic;
            set => SetProperty(ref _readingCharacteristic, value);
        }

        /// <summary>
        /// BleGattCharacteristicViewModel currently being used to hold all configuration information
        /// </summary>
        public BleGattCharacteristicViewModel ConfigInfoCharacteristic
        {
            get => _configInfoCharacteristic;
            set => SetProperty(ref _configInfoCharacteristic, value);
        }

        /// <summary>
        /// service that is custom made that holds the reading characteristic and configuration information
        /// </summary>
        public BleGattServiceViewModel BleCustomService
        {
            get => _bleCustomService;
            set => SetProperty(ref _bleCustomService, value);
        }
        /// <summary>
        /// boolean flag DETERMINING if we're currently scanning for BLE Devices
        /// </summary>
        public bool IsScanning
        {
            get => m_isScanning;
            set => SetProperty(ref m_isScanning, value);
        }

        /// <summary>
        /// Boolean flag to determine whether to show Device configuration screen or not
        /// </summary>
        public bool ShowDeviceConfigurationScreen
        {
            get => _showDeviceConfigurationScreen;
            set => SetProperty(ref _showDeviceConfigurationScreen, value);
        }

        /// <summary>
        /// Set by DoPullToRefresh around a scan and read by OnNavigatedTo.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// This is the list of FoundDevices BlePeripheralViewModel's which contains a BlePeripheral that was found via Scan For Devices
        /// </summary>
        public ObservableCollection<BlePeripheralViewModel> FoundDevices
        {
            get => _foundDevices;
            // Replaced as a whole by StartScan, so code holding the previous reference does not
            // see later results.
            set => SetProperty(ref _foundDevices, value);
        }
    }
}
