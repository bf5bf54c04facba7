/*
 * Code-behind for a trip report page that turns checkbox and entry events into view model state
 * and commands. The constructor binds the view model, then sets the defaults: PDF format, summary
 * selected, password hidden and report types shown. Email entry edits, completion and menu-item
 * deletes each run a view model command. The format handler picks the first checked format and
 * shows or hides the password and report-type layouts to match.
 */
using System;
using BridaRa.ViewModels;
using BridaRa.Helper;
using Xamarin.Forms;
using Syncfusion.XForms.Buttons;
using System.ComponentModel.DataAnnotations;
using DeviceCloud.Domain;

namespace BridaRa.Views
{
    public partial class TripReportPage : ContentPage
    {
        /// <summary>
        /// A cast with "as" yields null if the BindingContext is another type, so every member
        /// below relies on the constructor having bound a TripReportPageViewModel.
        /// </summary>
        TripReportPageViewModel ViewModel => BindingContext as TripReportPageViewModel;

        public TripReportPage(TripReportPageViewModel vm)
        {
            this.WireViewModel(vm);
            NavigationPage.SetHasNavigationBar(this, true);
            this.Padding = new Thickness(0, 20, 0, 0);
            
            // Must run before the named elements are used below; until then they are null.
            InitializeComponent();
            ViewModel.SelectedReportFormat = ReportType.pdf;
            ViewModel.IsSummarySelected = true;
            PasswordLayout.IsVisible = false;
            this.ReportTypesLayout.IsVisible = true;
            ViewModel.SecuredPDFSelected = false;
            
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
        public void OnDelete(object sender, EventArgs e)
        {
            // Throws InvalidCastException if the sender is not a MenuItem; its CommandParameter
            // becomes the delete command's argument.
            var mi = ((MenuItem)sender);
            ViewModel.DeleteEmailCommand.Execute(mi.CommandParameter); 
        }  

        private void ReportType_StateChanged(object sender, StateChangedEventArgs e)
        {
            // Each change re-reads all four boxes, so one handler can serve every box; an
            // indeterminate (null) state counts as unchecked.
            ViewModel.IsDataDetailSelected = DataDetailSelected.IsChecked ?? false;

            ViewModel.IsSummarySelected = SummarySelected.IsChecked ?? false;

            ViewModel.IsAlarmEventsSelected = AlarmEventSelected.IsChecked ?? false;

            ViewModel.IsGraphSelected = GraphSelected.IsChecked ?? false;
        }

    
        private void ReportFormat_StateChanged(object sender, StateChangedEventArgs e)
        {

            // Checked in the order PDF, CSV, secured PDF, and the first checked one wins by
            // returning early. If none is checked, the previous format stays.
            if (PDFSelected.IsChecked.HasValue)
            {
                if (PDFSelected.IsChecked.Value)
                {
                    ViewModel.SecuredPDFSelected = false;
                    ViewModel.SelectedReportFormat = ReportType.pdf;
                    PasswordLayout.IsVisible = false;
                    this.ReportTypesLayout.IsVisible = true;
                    return; 
                }
            }
            if (CSVSelected.IsChecked.HasValue)
            {
                if (CSVSelected.IsChecked.Value)
                {
                    ViewModel.SecuredPDFSelected = false;
                    ViewModel.SelectedReportFormat = ReportType.csv;
                    PasswordLayout.IsVisible = false;
                    this.ReportTypesLayout.IsVisible = false;
                    return;
                }
            }

           
            // Only the secured PDF format shows the password layout, and it keeps the report types
            // visible.
            if (PDFSecuredSelected.IsChecked.HasValue)
            {
                if (PDFSecuredSelected.IsChecked.Value)
                {
                    ViewModel.SecuredPDFSelected = true;
                    ViewModel.SelectedReportFormat = ReportType.EncryptedPdf;
                    
                    PasswordLayout.IsVisible = true;
                    this.ReportTypesLayout.IsVisible = true;
                }
            }
           

        }
    }
}
