using System.Net.Http;
using nexus.core;
using BridaRa.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BridaRa.Common;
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
        private DeviceSettingsPageViewModel ViewModel => BindingContext as DeviceSettingsPageViewModel;

        /// <summary>
        /// All paths are relative to the view model, so this must run after BindingContext is set;
        /// nameof only supplies the member name, so ViewModel being null while these bindings are
        /// built does no harm.
        /// </summary>
        private void InitializeBindings()
        {
            DeviceNameLabel.SetBinding(Label.TextProperty, new Binding(nameof(ViewModel.DeviceName)));
            // Labels and entries share SaveCancelVisible as their switch: the entry shows while
            // editing and the label takes the converted value, so the two never depend on separate
            // flags.
            DeviceNameLabel.SetBinding(Label.IsVisibleProperty, new Binding(nameof(ViewModel.SaveCancelVisible), converter: RalraLioIdConverter.LabelVisible));
            DeviceNameEntry.SetBinding(Entry.TextProperty, new Binding(nameof(ViewModel.DeviceName)));
            DeviceNameEntry.SetBinding(Entry.IsVisibleProperty, new Binding(nameof(ViewModel.SaveCancelVisible)));
            
            // Dotted path through Location; a null Location leaves the binding unresolved rather
            // than throwing, and the converter supplies the label text for a null or empty name.
            LocationNameLabel.SetBinding(Label.TextProperty, new Binding($"{nameof(ViewModel.Location)}.{nameof(ViewModel.Location.Name)}", converter: RalraLioIdConverter.NotNullOrEmptyLabelDefault));
            LocationNameLabel.SetBinding(Label.IsVisibleProperty, new Binding(nameof(ViewModel.SaveCancelVisible), converter: RalraLioIdConverter.LabelVisible));

            DeviceDescriptionLabel.SetBinding(Label.TextProperty, new Binding(nameof(ViewModel.Description)));
            DeviceDescriptionLabel.SetBinding(Label.IsVisibleProperty, new Binding(nameof(ViewModel.SaveCancelVisible), converter: RalraLioIdConverter.LabelVisible));
            DeviceDescriptionEntry.SetBinding(Entry.TextProperty, new Binding(nameof(ViewModel.Description)));
            DeviceDescriptionEntry.SetBinding(Entry.IsVisibleProperty, new Binding(nameof(ViewModel.SaveCancelVisible)));

            SerialNumberEntry.SetBinding(Entry.TextProperty, new Binding(nameof(ViewModel.SerialNumber)));
            // Serial number, logging interval, altitude and time zone stay visible in view mode
            // and are only disabled, unlike name, description and predecessor, which swap between
            // label and entry.
            SerialNumberEntry.SetBinding(Entry.IsEnabledProperty, new Binding(nameof(ViewModel.SaveCancelVisible)));

            DeviceSettingsListView.SetBinding(ListView.ItemsSourceProperty, new Binding(nameof(ViewModel.DeviceSettings)));

            PredecessorNameLabel.SetBinding(Label.IsVisibleProperty, new Binding(nameof(ViewModel.SaveCancelVisible), converter: RalraLioIdConverter.LabelVisible));
            PredecessorNameEntry.SetBinding(Entry.TextProperty, new Binding(nameof(ViewModel.PredecessorName)));
            PredecessorNameEntry.SetBinding(Entry.IsVisibleProperty, new Binding(nameof(ViewModel.SaveCancelVisible)));

            // The list heading follows whether DeviceSettings is null, not whether it has items,
            // so an empty collection still shows the heading.
            DeviceSettingsListViewLabel.SetBinding(Label.IsVisibleProperty, new Binding(nameof(ViewModel.DeviceSettings), converter: RalraLioIdConverter.NotNull));

            LoggingIntervalPicker.SetBinding(Picker.IsEnabledProperty, new Binding(nameof(ViewModel.SaveCancelVisible)));
            LoggingIntervalPicker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(ViewModel.LoggingInterval)));

            AltitudeStack.SetBinding(StackLayout.IsVisibleProperty, new Binding(nameof(ViewModel.AltitudeVisibility)));
            AltitudeEntry.SetBinding(Entry.IsEnabledProperty, new Binding(nameof(ViewModel.SaveCancelVisible)));
            AltitudeEntry.SetBinding(Entry.TextProperty, new Binding(nameof(ViewModel.Altitude)));

            TimezoneEntry.SetBinding(Entry.IsEnabledProperty, new Binding(nameof(ViewModel.SaveCancelVisible)));
            TimezoneEntry.SetBinding(Entry.TextProperty, new Binding(nameof(ViewModel.TimeZoneString)));

            IsActiveLabel.SetBinding(Label.TextProperty, new Binding($"{nameof(ViewModel.Device)}.{nameof(ViewModel.Device.IsActive)}"));

            switchButton.SetBinding(Button.TextProperty, new Binding(nameof(ViewModel.SwitchButtonTitle)));

            EditButton.SetBinding(Button.IsVisibleProperty, new Binding(nameof(ViewModel.EditButtonVisible)));
            // One command serves both edit and save; the button stays bound to the same command
            // and only EditButtonVisible changes.
            EditButton.SetBinding(Button.CommandProperty, new Binding(nameof(ViewModel.EditSaveCommand)));

            cancel.SetBinding(Button.IsVisibleProperty, new Binding(nameof(ViewModel.SaveCancelVisible)));
            cancel.SetBinding(Button.CommandProperty, new Binding(nameof(ViewModel.CancelCommand)));

            delete.SetBinding(Button.CommandProperty, new Binding(nameof(ViewModel.DeactivateCommand)));

            IsActiveSwitchEdit.SetBinding(Switch.IsVisibleProperty, new Binding(nameof(ViewModel.SaveCancelVisible)));
            // Default two-way binding on IsToggled writes straight into Device.IsActive, so
            // cancelling must restore that value in the view model.
            IsActiveSwitchEdit.SetBinding(Switch.IsToggledProperty, new Binding($"{nameof(ViewModel.Device)}.{nameof(ViewModel.Device.IsActive)}"));

            // Three-level path; any null link leaves the checkbox at its default of unchecked.
            IsAdmin.SetBinding(CheckBox.IsCheckedProperty, new Binding($"{nameof(ViewModel.AuthenticationService)}.{nameof(ViewModel.AuthenticationService.LoggedInUser)}.{nameof(ViewModel.AuthenticationService.LoggedInUser.IsAdmin)}"));
        }
        public DeviceSettingsPage()
        {
            InitializeComponent();

            // Set before InitializeBindings so the bindings attach to this view model.
            BindingContext = new DeviceSettingsPageViewModel(title: CommonResources.DeviceSettingsPage_Title);

            InitializeBindings();
        }
    }
}
