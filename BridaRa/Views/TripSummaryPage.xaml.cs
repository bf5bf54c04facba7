/*
 * Trip summary page code-behind: the constructor hands its view model to WireViewModel, then loads
 * the XAML layout.
 */
using BridaRa.ViewModels;
using BridaRa.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TripSummaryPage : ContentPage
	{
        /// <summary>
        /// The as cast yields null if BindingContext holds any other type.
        /// </summary>
        TripSummaryPageViewModel ViewModel => BindingContext as TripSummaryPageViewModel;
		public TripSummaryPage (TripSummaryPageViewModel vm)
		{
            this.WireViewModel(vm);

            InitializeComponent();
		}
	}
}
