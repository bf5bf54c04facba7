/*
 * Code-behind for a device summary page: it passes the given view model to an extension helper
 * before loading the XAML, hides the navigation bar and clears every list selection as soon as it
 * happens.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BridaRa.ViewModels;
using BridaRa.Helper;

namespace BridaRa.Views
{
    public partial class DeviceSummaryPage : ContentPage
    {
        private DeviceSummaryPageViewModel ViewModel => BindingContext as DeviceSummaryPageViewModel;

        public DeviceSummaryPage(DeviceSummaryPageViewModel vm)
        {
            this.WireViewModel(vm);

            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            Padding = new Thickness(0, 5, 0, 0);

            summaryList.ItemSelected += SummaryItemSelected;
        }

        private void SummaryItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing keeps the row from staying highlighted and lets the same row raise
            // ItemSelected again; the null-selection event this triggers just sets null once more.
            summaryList.SelectedItem = null;
        }
    }
}
