/*
 * Shows a trip list and passes each tapped trip to the view model's SelectTrip command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BridaRa.ViewModels;
using BridaRa.Helper;
using BridaRa.Models;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripsPage : ContentPage
    {
        /// <summary>
        /// Null when BindingContext is not a TripsPageViewModel.
        /// </summary>
        TripsPageViewModel ViewModel => BindingContext as TripsPageViewModel;

        public TripsPage(TripsPageViewModel vm)
        {
            this.WireViewModel(vm);
            InitializeComponent();
            
            // Passes the tapped item as the command parameter; ViewModel must be non-null when a
            // tap happens.
            TripsList.ItemTapped += (sender, e) => { ViewModel.SelectTrip.Execute(e.Item); };
        }
    }
}
