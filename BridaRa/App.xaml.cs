using Acr.UserDialogs;
using BridaRa.Services;
using nexus.protocols.ble;
using Xamarin.Forms;

namespace BridaRa
{
    public partial class App : Application
    {
        /// <summary>
        /// Called by the platform once its Forms set-up is done. The API client is taken once from
        /// the environment Environment.txt picks, and every service is built here and handed to the
        /// navigation service, which shows the login page.
        /// </summary>
        public App(IBluetoothLowEnergyAdapter adapter)
        {
            InitializeComponent();

            var api = AppEnvironment.Current.Api;
            var userDialogs = UserDialogs.Instance;

            var authenticationService = new AuthenticationService(api, userDialogs);
            var dataService = new DataService(api, authenticationService);
            // Sign-in loads the device models through the data service.
            authenticationService.DataService = dataService;
            var userService = new UserService(api, authenticationService);
            var localSettingsService = new LocalSettingsService();

            var navigationService = new NavigationService(this, authenticationService, userDialogs, userService, localSettingsService, dataService, adapter);
            navigationService.GoToLogin();
        }
    }
}
