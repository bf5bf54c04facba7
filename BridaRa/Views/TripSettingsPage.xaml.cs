/*
 * Xamarin.Forms page that receives its view model in the constructor, passes it to WireViewModel,
 * then builds its XAML-defined controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BridaRa.Helper;
using BridaRa.ViewModels;

namespace BridaRa.Views
{
    public partial class TripSettingsPage : ContentPage
    {
        /// <summary>
        /// Returns null when BindingContext is unset or of another type, because the as-cast does
        /// not throw.
        /// </summary>
        TripSettingsPageViewModel ViewModel => BindingContext as TripSettingsPageViewModel;

        public TripSettingsPage(TripSettingsPageViewModel vm)
        {
            this.WireViewModel(vm);
            InitializeComponent();
        }
    }
}
