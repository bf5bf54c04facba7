/*
 * Xamarin.Forms page for trip history that receives its view model through the constructor and
 * clears any list selection made on it.
 */
using BridaRa.Helper;
using BridaRa.ViewModels;
using Xamarin.Forms;

namespace BridaRa.Views
{
	public partial class TripHistoryPage : ContentPage
	{
		private TripHistoryPageViewModel ViewModel => BindingContext as TripHistoryPageViewModel;

		public TripHistoryPage(TripHistoryPageViewModel vm)
		{
			this.WireViewModel(vm);
			InitializeComponent();
		}

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection drops the highlight and lets the same item be selected again.
            EventsList.SelectedItem = null;
        }

    }
}
