/*
 * Code-behind for the login page. It takes its view model in the constructor. Pressing Return in
 * the email field moves focus to the password field, and pressing Return there runs the login
 * command. Taps on the forgot-password element go to the view model's command, and the page logs
 * in automatically on appearing when the view model reports credentials.
 */
using BridaRa.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views {
    public partial class LoginPageXaml : ContentPage {

        /// <summary>
        /// Yields null when BindingContext is not a LoginPageViewModel, so every handler below
        /// would then throw.
        /// </summary>
        private BridaRa.ViewModels.LoginPageViewModel ViewModel => BindingContext as BridaRa.ViewModels.LoginPageViewModel;

        public LoginPageXaml (BridaRa.ViewModels.LoginPageViewModel vm) {
            this.WireViewModel(vm);
            InitializeComponent();
            NavigationPage.SetHasNavigationBar (this, false);
            BackgroundColor = Color.White;

            if (Device.RuntimePlatform == Device.iOS) {
                ForgotPasswordButton.WidthRequest = 140;
            }

            EmailEntry.Completed += (s, e) => {
                EmailEntry.Unfocus();
                PasswordEntry.Focus();
            };

            PasswordEntry.Completed += (s, e) => {
                PasswordEntry.Unfocus();
                // Passes the password entry as the command parameter, whereas OnAppearing passes
                // null.
                ViewModel.LoginCommand.Execute (s);
            };

            ForgotPassword.GestureRecognizers.Add (new TapGestureRecognizer {
                Command = new Command (() => {
                    ViewModel.ForgotPasswordCommand.Execute (this);
                }),
                NumberOfTapsRequired = 1
            });
        }

        protected override void OnAppearing () {
            if (ViewModel.HasCredentials) {
                ViewModel.LoginCommand.Execute (null);
            }
        }
    }
}
