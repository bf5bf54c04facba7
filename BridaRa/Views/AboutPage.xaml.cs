/*
 * A compiled XAML page receives its view model in the constructor and hands it to WireViewModel
 * before loading its markup.
 */
using BridaRa.ViewModels;
using BridaRa.Helper;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;


namespace BridaRa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        /// <summary>
        /// Null whenever BindingContext is not an AboutPageViewModel.
        /// </summary>
        private AboutPageViewModel ViewModel => BindingContext as AboutPageViewModel;

        public AboutPage(AboutPageViewModel vm)
        {
            this.WireViewModel(vm);
            InitializeComponent();
        }

    }
}
