/*
 * Code-behind for a Xamarin.Forms page that adds or edits a user through an
 * AddEditUserPageViewModel. The constructor wires the controls: pressing Return moves focus from
 * field to field, and taps on labels flip flags on the view model. Temperature and pressure units
 * are kept to a single choice. The buttons and the locations list pass their actions on to view
 * model commands. Every handler reaches the view model through the ViewModel property, which reads
 * BindingContext each time it is called.
 */
using System;
using System.Threading.Tasks;
using BridaRa.Helper;
using BridaRa.Models;
using BridaRa.ViewModels;
using Xamarin.Forms;

namespace BridaRa.Views
{
    public partial class AddEditUserPage : ContentPage
    {
        /// <summary>
        /// The as cast gives null when BindingContext holds some other type; the handlers below use
        /// the result without checking it.
        /// </summary>
        AddEditUserPageViewModel ViewModel => BindingContext as AddEditUserPageViewModel;

        public AddEditUserPage(AddEditUserPageViewModel vm)
        {
            this.WireViewModel(vm);
            // The named controls used below are created here, so wiring them before this call
            // would touch null fields.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            Padding = new Thickness(0, 15, 0, 0);

            LocationsList.Effects.Add(new Effects.NestedListEffect());

            // Return in each entry moves focus to the next field: first name, last name, email,
            // password, confirm password, phone. Phone has no handler, so the chain stops there.
            firstNameEntry.Completed += (object sender, EventArgs e) =>
            {
                firstNameEntry.Unfocus();
                lastName.Focus();
            };

            lastName.Completed += (object sender, EventArgs e) =>
            {
                lastName.Unfocus();
                emailEntry.Focus();
            };

            emailEntry.Completed += (object sender, EventArgs e) =>
            {
                emailEntry.Unfocus();
                passwordEntry.Focus();
            };

            passwordEntry.Completed += (object sender, EventArgs e) =>
            {
                passwordEntry.Unfocus();
                confirmPasswordEntry.Focus();
            };

            confirmPasswordEntry.Completed += (object sender, EventArgs e) =>
            {
                confirmPasswordEntry.Unfocus();
                phoneEntry.Focus();
            };

            // The country code label has no input of its own; a tap focuses the picker, which
            // opens its list.
            CountryCodeLabel.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    DialCodePicker.Focus();
                }),
                NumberOfTapsRequired = 1
            });

            DialCodePicker.SelectedIndexChanged += (sender, e) =>
            {
                Country country = ((Picker)sender).SelectedItem as Country;
                // Only the dial code of the chosen Country is copied to the view model.
                ViewModel.DialCode = country.dial_code;
            };

            // The email, push and SMS flags toggle on their own, so any mix of them can be on.
            EmailSelected.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    ViewModel.EmailSelected = !ViewModel.EmailSelected;
                }),
                NumberOfTapsRequired = 1
            });

            PushSelected.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    ViewModel.PushSelected = !ViewModel.PushSelected;
                }),
                NumberOfTapsRequired = 1
            });

            SmsSelected.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    ViewModel.SmsSelected = !ViewModel.SmsSelected;
                }),
                NumberOfTapsRequired = 1
            });

            FahrenheitSelected.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Celsius is always set to the opposite of the new Fahrenheit value, so
                    // exactly one stays true. With F=false and C=true, a tap gives F=true and
                    // C=false; a second tap on Fahrenheit switches back to Celsius.
                    ViewModel.FahrenheitSelected = !ViewModel.FahrenheitSelected;
                    ViewModel.CelsiusSelected = !ViewModel.FahrenheitSelected;
                }),
                NumberOfTapsRequired = 1
            });

            CelsiusSelected.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    ViewModel.CelsiusSelected = !ViewModel.CelsiusSelected;
                    ViewModel.FahrenheitSelected = !ViewModel.CelsiusSelected;
                }),
                NumberOfTapsRequired = 1
            });

            mbSelected.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Acts like a radio button: tapping the unit already chosen does nothing;
                    // otherwise it is chosen and the other two are cleared.
                    if (!ViewModel.MillibarsSelected)
                    {
                        ViewModel.MillibarsSelected = true;
                        ViewModel.InchesMercurySelected = false;
                        ViewModel.MillimetersMercurySelected = false;
                    }
                }),
                NumberOfTapsRequired = 1
            });

            inHgSelected.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (!ViewModel.InchesMercurySelected)
                    {
                        ViewModel.InchesMercurySelected = true;
                        ViewModel.MillibarsSelected = false;
                        ViewModel.MillimetersMercurySelected = false;
                    }
                }),
                NumberOfTapsRequired = 1
            });

            mmHgSelected.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    if (!ViewModel.MillimetersMercurySelected)
                    {
                        ViewModel.MillimetersMercurySelected = true;
                        ViewModel.MillibarsSelected = false;
                        ViewModel.InchesMercurySelected = false;
                    }
                }),
                NumberOfTapsRequired = 1
            });
            switchButton.Clicked += OnSwitchButtonClicked;
            cancel.Clicked += OnCancelClicked;
            delete.Clicked += (sender, e) =>
            {
                ViewModel.DeleteCommand.Execute(sender);
            };
            LocationsList.ItemSelected += OnItemSelected;
        }

        void OnLocationsTapped(object sender, EventArgs e)
        {
            // Shows the list or its summary label, never both, and swaps the arrow image to match.
            if (!LocationsList.IsVisible)
            {
                locationsDropDown.Source = "_dropdown_up.png";
                LocationsList.IsVisible = true;
                LocationsListLabel.IsVisible = false;
            }
            else
            {
                locationsDropDown.Source = "_dropdown_downv.png";
                LocationsList.IsVisible = false;
                LocationsListLabel.IsVisible = true;
            }
        }

        /// <summary>
        /// async void is used because this is an event handler. The LocationSelected command runs
        /// on a thread-pool thread through Task.Run. After the await, SelectedItem is cleared so
        /// the same location can be picked again. Clearing it raises ItemSelected with null, which
        /// the null check ignores.
        /// </summary>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                await Task.Run(() =>
                {
                    ((Command)ViewModel.LocationSelected).Execute((LocationItem)e.SelectedItem);
                });
                LocationsList.SelectedItem = null;
            }
        }

        private void OnSwitchButtonClicked(object sender, EventArgs e)
        {
            // Both Edit and Save go through this one button; the view model command decides which
            // one applies.
            ViewModel.EditSaveCommand.Execute(sender);
        }

        private void OnCancelClicked(object sender, EventArgs e)
        {
            // Cancel does nothing here but run the view model command.
            ViewModel.CancelCommand.Execute(sender);
        }
    }
}
