/*
 * Code-behind for a page where the user builds and sends a report: choosing devices, recipient
 * emails, report contents, time range and format. Control events are relayed to the
 * ReportsPageViewModel, either by running its commands or methods or by copying checkbox states
 * into its properties. The page itself only toggles which sections are visible. Sending is left to
 * the view model's SendReportAsync.
 */
using System;

using Xamarin.Forms;

using BridaRa.Helper;
using BridaRa.Effects;
using BridaRa.Models;
using BridaRa.ViewModels;

namespace BridaRa.Views
{
	public partial class ReportsPage : ContentPage
	{
        /// <summary>
        /// Uses an "as" cast, so this is null whenever the BindingContext is not a
        /// ReportsPageViewModel.
        /// </summary>
        ReportsPageViewModel ViewModel => BindingContext as ReportsPageViewModel;

        public ReportsPage(ReportsPageViewModel vm)
        {
            // Becomes the BindingContext
            this.WireViewModel(vm);

            NavigationPage.SetHasNavigationBar(this, true);
            Padding = new Thickness(0, 20, 0, 0);
            // Named elements such as DevicesList and EmailEntry are assigned by
            // InitializeComponent, so every step after this line depends on it running first.
            InitializeComponent();

            DevicesList.ItemTemplate = new DataTemplate(CreateDeviceCell);
            EmailListView.ItemTemplate = new DataTemplate(CreateEmailCell);

            DevicesList.ItemSelected += OnItemSelected;
            DevicesList.Effects.Add(new NestedListEffect());

            allDevicesButton.Clicked += SelectAllDevices_Clicked;
            EmailEntry.TextChanged += OnEntryTextChanged;
            EmailEntry.Completed += EmailEntry_Completed;
        }

        void EmailEntry_Completed(object sender, EventArgs e)
        {
            ViewModel.EmailEntryCompletedCommand.Execute(null);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel.EmailEntryTextChangedCommand.Execute(null);
        }

        void SelectAllDevices_Clicked(object sender, EventArgs e)
        {
            ViewModel.SelectAllDevices();
        }

        void OnLocationsTapped(object sender, EventArgs e)
        {
            ViewModel.ShowLocationsActionSheet();
        }

        void OnDevicesTapped(object sender, EventArgs e)
        {
            DevicesList.IsVisible = !DevicesList.IsVisible;
            allDevicesButton.IsVisible = !allDevicesButton.IsVisible;
        }

        /// <summary>
        /// Setting SelectedItem back to null raises ItemSelected again with a null item, which the
        /// guard ignores; clearing it lets the same device be tapped repeatedly.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ViewModel.SelectDevice((DeviceItem)e.SelectedItem);
                DevicesList.SelectedItem = null;
            }
        }

        void ReportType_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            // Every handler call re-reads all four checkboxes, whichever one raised the event; an
            // unset (null) IsChecked counts as false.
            ViewModel.IsDataDetailSelected = DataDetailSelected.IsChecked ?? false;
            ViewModel.IsSummarySelected = SummarySelected.IsChecked ?? false;
            ViewModel.IsAlarmEventsSelected = AlarmEventSelected.IsChecked ?? false;
            ViewModel.IsGraphSelected = GraphSelected.IsChecked ?? false;
        }

        void ReportDate_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {
            // Custom takes precedence over the other ranges and is the only one that shows
            // CustomRange. If nothing is checked, the range is hidden and SelectedReportTime keeps
            // its previous value. For example, checking Month sets month and hides CustomRange.
            if (CustomDateSelected.IsChecked != null && CustomDateSelected.IsChecked.Value)
            {
                ViewModel.SelectedReportTime = DeviceCloud.Domain.ReportDuration.custom;
                CustomRange.IsVisible = true;
            }
            else
            {
                CustomRange.IsVisible = false;
                if (DaySelected.IsChecked != null && DaySelected.IsChecked.Value)
                {
                    ViewModel.SelectedReportTime = DeviceCloud.Domain.ReportDuration.day;
                }
                else if (MonthSelected.IsChecked != null && MonthSelected.IsChecked.Value)
                {
                    ViewModel.SelectedReportTime = DeviceCloud.Domain.ReportDuration.month;
                }
                else if (YearSelected.IsChecked != null && YearSelected.IsChecked.Value)
                {
                    ViewModel.SelectedReportTime = DeviceCloud.Domain.ReportDuration.year;
                }
            }
        }

        void ReportFormat_StateChanged(object sender, Syncfusion.XForms.Buttons.StateChangedEventArgs e)
        {

            // The first checked option wins, in the order PDF, CSV, VFC, secured PDF. Only the two
            // PDF variants show the report-type choices, and only the secured one shows the
            // password field. With none checked, nothing changes.
            if (PDFSelected.IsChecked != null && PDFSelected.IsChecked.Value)
            {
                ViewModel.SelectedReportFormat = DeviceCloud.Domain.ReportType.pdf;
                PasswordLayout.IsVisible = false;
                ReportTypesLayout.IsVisible = true;

            }
            else if (CSVSelected.IsChecked != null && CSVSelected.IsChecked.Value)
            {
                ViewModel.SelectedReportFormat = DeviceCloud.Domain.ReportType.csv;
                PasswordLayout.IsVisible = false;
                ReportTypesLayout.IsVisible = false;
            }
            else if (VFCSelected.IsChecked != null && VFCSelected.IsChecked.Value)
            {
                ViewModel.SelectedReportFormat = DeviceCloud.Domain.ReportType.vfc;
                PasswordLayout.IsVisible = false;
                ReportTypesLayout.IsVisible = false;
            }
            else if (PDFSecuredSelected.IsChecked != null && PDFSecuredSelected.IsChecked.Value)
            {
                // Secured PDF is EncryptedPdf, which the view model checks for a password and
                // sends as a plain pdf with that password.
                ViewModel.SelectedReportFormat = DeviceCloud.Domain.ReportType.EncryptedPdf;
                PasswordLayout.IsVisible = true;
                ReportTypesLayout.IsVisible = true;
            }
        }

        public void OnDelete(object sender, EventArgs e)
        {
            // The sender must be a MenuItem, or this cast throws InvalidCastException; its
            // CommandParameter identifies the email to delete.
            var mi = ((MenuItem)sender);
            ViewModel.DeleteEmailCommand.Execute(mi.CommandParameter);

        }

        async void OnSendReportTapped(object sender, EventArgs e)
        {
            // Awaiting keeps the send running asynchronously without blocking the UI thread.
            await ViewModel.SendReportAsync();
        }
    }
}
