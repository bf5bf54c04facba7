/*
 * Code-behind for a location form page that hands user actions to its view model. The view model
 * given to the constructor is wired in before the XAML controls are built. Each button handler and
 * the label tap run a matching command on whatever view model is in BindingContext, always passing
 * a null parameter. Pressing an entry's completion key moves focus to the next field, in a fixed
 * chain that ends at description.
 */
using System;
using BridaRa.Helper;
using BridaRa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditLocationPage : ContentPage
    {
        /// <summary>
        /// This is null when BindingContext is not an AddEditLocationPageViewModel, so every
        /// handler below relies on the binding context holding that type.
        /// </summary>
        private AddEditLocationPageViewModel ViewModel => BindingContext as AddEditLocationPageViewModel;
        public AddEditLocationPage(AddEditLocationPageViewModel vm)
        {
            this.WireViewModel(vm);

            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);
            Padding = new Thickness(0, 15, 0, 0);

            // Unfocus runs before Focus so that only the next entry holds input; the order is
            // name, address lines, city, state, zip, country, description.
            locationName.Completed += (sender, e) => {
                locationName.Unfocus();
                address1.Focus();
            };

            address1.Completed += (sender, e) => {
                address1.Unfocus();
                address2.Focus();
            };

            address2.Completed += (sender, e) => {
                address2.Unfocus();
                city.Focus();
            };

            city.Completed += (sender, e) => {
                city.Unfocus();
                state.Focus();
            };

            state.Completed += (sender, e) => {
                state.Unfocus();
                zip.Focus();
            };

            zip.Completed += (sender, e) => {
                zip.Unfocus();
                country.Focus();
            };

            country.Completed += (sender, e) => {
                country.Unfocus();
                description.Focus();
            };

            switchButton.Clicked += OnSwitchButtonClicked;
            cancel.Clicked += OnCancelClicked;
            delete.Clicked += deleteClicked;
            ParentLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    ViewModel.ParentCommand.Execute(null);
                }),
                NumberOfTapsRequired = 1,
            });
        }

        private void deleteClicked(object sender, EventArgs e)
        {
            ViewModel.DeleteCommand.Execute(null);
        }

        /// <summary>
        /// The switch button is tied to EditSaveCommand, so a single button serves both editing and
        /// saving.
        /// </summary>
        private void OnSwitchButtonClicked(object sender, EventArgs e)
        {
            ViewModel.EditSaveCommand.Execute(null);
        }

        private void OnCancelClicked(object sender, EventArgs e)
        {
            ViewModel.CancelCommand.Execute(null);
        }
    }
}
