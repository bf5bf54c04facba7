using System.Net.Http;
using nexus.core;
using BridaRa.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BridaRa.Services;
using BridaRa.Models;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;
using Common.Xamarin;
using System.Diagnostics;


namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceSettingsPage : ContentPage
    {
        /// <summary>
        /// All paths are relative to the view model, so this must run after BindingContext is set;
        /// nameof only supplies the member name, so ViewModel being null while these bindings are
        /// built does no harm.
        /// </summary>
        private void InitializeBindings()
        {
            switchButton.SetBinding(Button.TextProperty, new Binding(nameof(ViewModel.SwitchButtonTitle)));

            cancel.SetBinding(Button.IsVisibleProperty, new Binding(nameof(ViewModel.SaveCancelVisible)));
            cancel.SetBinding(Button.CommandProperty, new Binding(nameof(ViewModel.CancelCommand)));

            delete.SetBinding(Button.CommandProperty, new Binding(nameof(ViewModel.DeactivateCommand)));
        }
    }
}
