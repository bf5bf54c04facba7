/*
 * Builds the hamburger menu by pairing each menu view with a navigation action. Tapping an item
 * closes the menu, highlights that item, saves its index in local settings and then runs its
 * action. The saved index is applied again at construction and whenever the menu opens or closes,
 * so the highlight follows the last stored choice.
 */
using System;
using BridaRa.Helper;
using BridaRa.Services;
using BridaRa.ViewModels;
using Xamarin.Forms;

namespace BridaRa.Views
{
    public partial class TLMasterDetailPage : MasterDetailPage
    {
        /// <summary>
        /// Array position is the index saved as SelectedTabIndex, so reordering entries changes
        /// which item a stored index selects.
        /// </summary>
        private readonly (View View, Action Action)[] _options;

        private TLMasterDetailPageViewModel ViewModel => BindingContext as TLMasterDetailPageViewModel;

        private readonly ILocalSettingsService _localSettingsService;

        public TLMasterDetailPage(TLMasterDetailPageViewModel vm, NavigationService navigationService, ILocalSettingsService localSettingsService)
        {
            this.WireViewModel(vm);
            _localSettingsService = localSettingsService;
            InitializeComponent();

            _options = new (View, Action)[]
            {
                (Devices, navigationService.GoToDevices),
                (InactiveDevices, navigationService.GoToInactiveDevices),
                (ConfigBluetooth, navigationService.GoToBluetoothPage),
                (TripsGo, navigationService.GoToTrips),
                (Locations, navigationService.GoToLocation),
                (Users, navigationService.GoToUsers),
                (Reports, navigationService.GoToReports),
                (About, navigationService.GoToAbout),
                (Logout, () => navigationService.LogoutAsync()),
            };
            for(var optionIndex = 0; optionIndex < _options.Length; optionIndex++)
            {
                // Copies the loop counter because the lambda would otherwise see its final value,
                // 9, and index past the end of the array.
                var capturedIndex = optionIndex;
                var option = _options[optionIndex];
                option.View.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // Hiding the menu raises IsPresentedChanged, which briefly reselects the
                        // old stored index; the Select call after it then takes effect.
                        IsPresented = false;
                        Select(capturedIndex);
                        option.Action();
                    }),
                    NumberOfTapsRequired = 1
                });
            }
            NavigationPage.SetHasNavigationBar(this, true);//so the hamburger is shown

            // The stored index must lie within the array (0 to 8), or the indexing in Select
            // throws.
            Select(_localSettingsService.SelectedTabIndex);

            IsPresentedChanged += Handle_IsPresentedChanged;
        }

        void Handle_IsPresentedChanged(object sender, EventArgs e)
        {
            Select(_localSettingsService.SelectedTabIndex);
        }

        private void Select(int index)
        {
            _options[index].View.BackgroundColor = (Color)Application.Current.Resources["HamburgerMenuSelectedItemColor"];
            for (var optionIndex = 0; optionIndex < _options.Length; optionIndex++)
            {
                if(optionIndex != index)
                {
                    _options[optionIndex].View.BackgroundColor = Color.Transparent;
                }
            }
            
            _localSettingsService.SelectedTabIndex = index;
        }

        public bool IsPresentedAfterNavigation => false;
    }
}
