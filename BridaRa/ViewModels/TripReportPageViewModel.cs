/*
 * Collects report recipients and report options for one trip, then sends one report request and
 * closes the page when it succeeds. The constructor sets the defaults and puts the logged-in
 * user's address first in Emails. Typed text becomes an Email entry through AddToEmailList, called
 * either when entry completes or when the text ends in a space or comma. Entries leave through
 * RemoveRecipientEmail. DoSubmit joins the recipients into one string, checks the password fields
 * when a secured PDF is chosen, builds a ReportRequestViewModel from the trip and the selected
 * sections, and hands it to the data service, showing an alert for each outcome.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Refit;
using Common.Xamarin.Device.Channel.Specification;
using Acr.UserDialogs;
using Common.Xamarin.Report;
using Common.Xamarin.Trip;
using DeviceCloud.Domain;
using Common.Xamarin.Utils;
using BridaRa.Services;
using Xamarin.Forms;


namespace BridaRa.ViewModels
{
    /// <summary>
    /// Collects recipients and report options, then requests a report covering exactly the trip's
    /// start and end dates.
    /// </summary>
    public class TripReportPageViewModel : BaseViewModel
    {
        IUserDialogs _dialogService;
        readonly IDataService _dataService;
        readonly IAuthenticationService _authenticationService;
        readonly NavigationService _navigationService;

        /// <summary>
        /// Command fields set in the constructor; DeleteEmailCommand expects its parameter to be
        /// one of the Email instances held in Emails.
        /// </summary>
        public Command<object> DeleteEmailCommand;
        public Command EmailEntryTextChangedCommand;
        public Command EmailEntryCompletedCommand;

        /// <summary>
        /// Rebuilt from Emails at the start of every submit and read only when the request is
        /// built, so a value left from an earlier submit is never sent.
        /// </summary>
        string _commaSeparatedEmailList;
        ObservableCollection<Email> _emails;
        public ObservableCollection<Email> Emails
        {
            get => _emails;
            set => SetProperty(ref _emails, value);
        }

        string _emailText;
        public string EmailText
        {
            get => _emailText;
            set => SetProperty(ref _emailText, value);
        }

        /// <summary>
        /// The trip gives the request its Id, sent as the only serial number, and its StartDate and
        /// EndDate.
        /// </summary>
        TripViewModel _trip;
        public TripViewModel Trip 
        {
            get => _trip;
            set => SetProperty(ref _trip, value);
        }

        ObservableCollection<ChannelSpecificationViewModel> _channels;
        public ObservableCollection<ChannelSpecificationViewModel> Channels
        {
            get => _channels;
            set => SetProperty(ref _channels, value);
        }

        ReportDuration _selectedReportTime;
        public ReportDuration SelectedReportTime
        {
            get => _selectedReportTime;
            set => SetProperty(ref _selectedReportTime, value);
        }

        ReportType _selectedReportFormat;
        public ReportType SelectedReportFormat
        {
            get => _selectedReportFormat;
            set => SetProperty(ref _selectedReportFormat, value);
        }

        /// <summary>
        /// Controls both password checks in DoSubmit and whether a password is sent at all; this
        /// code does not tie it to SelectedReportFormat.
        /// </summary>
        bool _securedPDFSelected;
        public bool SecuredPDFSelected
        {
            get => _securedPDFSelected;
            set => SetProperty(ref _securedPDFSelected, value);
        }

        /// <summary>
        /// Sent only while SecuredPDFSelected is true; otherwise the request carries a null
        /// password whatever was typed here.
        /// </summary>
        string _reportPassword;
        public string ReportPassword
        {
            get => _reportPassword;
            set => SetProperty(ref _reportPassword, value);
        }

        string _reportConfirmPassword;
        public string ReportConfirmPassword
        {
            get => _reportConfirmPassword;
            set => SetProperty(ref _reportConfirmPassword, value);
        }

        bool _isSummarySelected;
        public bool IsSummarySelected
        {
            get => _isSummarySelected;
            set => SetProperty(ref _isSummarySelected, value);
        }

        bool _isAlarmEventsSelected;
        public bool IsAlarmEventsSelected
        {
            get => _isAlarmEventsSelected;
            set => SetProperty(ref _isAlarmEventsSelected, value);
        }

        bool _isGraphSelected;
        public bool IsGraphSelected
        {
            get => _isGraphSelected;
            set => SetProperty(ref _isGraphSelected, value);
        }

        bool _isDataDetailSelected;
        public bool IsDataDetailSelected
        {
            get => _isDataDetailSelected;
            set => SetProperty(ref _isDataDetailSelected, value);
        }

        public TripReportPageViewModel(IAuthenticationService authenticationService, NavigationService navigationService, IUserDialogs dialogService,  IDataService dataService, TripViewModel tripVm)
        {
            Trip = tripVm;
            _authenticationService = authenticationService;
            _navigationService = navigationService;
            _dataService = dataService;
            _dialogService = dialogService;

            // Defaults: only the summary section is selected and the format is PDF.
            IsSummarySelected = true;
            SelectedReportFormat = ReportType.PDF;
            SubmitReport = new Command(DoSubmit);
            EmailEntryTextChangedCommand = new Command(CheckEmailEntered);
            EmailEntryCompletedCommand = new Command(HandleEmailEntryCompleted);
            DeleteEmailCommand = new Command<object>(RemoveRecipientEmail);
            Emails = new ObservableCollection<Email>();
            // The logged-in user's address is always the first recipient, added without
            // validation.
            Emails.Add(new Email(_authenticationService.LoggedInUser.Email));
            
        }

        public void HandleEmailEntryCompleted()
        {
            AddToEmailList(EmailText);
        }

        public void CheckEmailEntered()
        {
            // Text of three characters or fewer is never treated as an address here; this also
            // throws if EmailText is null.
            if (EmailText.Length <= 3)
                return;

            if (EmailText[EmailText.Length - 1] == ' ' || EmailText[EmailText.Length - 1] == ',')
            {
                string email = EmailText.Substring(0, EmailText.Length - 1);
                AddToEmailList(email);
            }
        }

        /// <summary>
        /// Both entry commands add recipients through this method, so validation, and clearing the
        /// entry text on success, happen in one place.
        /// </summary>
        public void AddToEmailList(string email)
        {
            try
            {
                // An invalid address leaves both the list and the entry text unchanged. A null
                // address throws ArgumentNullException, which is ignored. Duplicates are not
                // checked.
                var isValid = EmailValidation.EmailValidator.Validate(email);
                if (isValid)
                {
                    Emails.Add(new Email(email));
                    EmailText = "";
                }
            }
            catch (ArgumentNullException)
            {
            }
        }

        public void RemoveRecipientEmail(object param)
        {
            // Email does not override Equals, so Remove matches by reference and only the instance
            // taken from Emails is removed. A parameter that is neither null nor an Email makes
            // the cast throw.
            var email = (Email)param;
            Emails.Remove(email);
        }

        public string CreateCommaSeparateEmailList()
        {
            string emailList = "";
            foreach (var email in Emails)
            {
                emailList += email.EmailAddress + ",";
            }

            // An empty Emails list returns the empty string here, because Substring with a length
            // of -1 would throw.
            if (emailList.Length == 0)
                return emailList;

            return emailList.Substring(0, emailList.Length - 1);
        }

        public Command SubmitReport { get; }
        async void DoSubmit()
        {
            // The list is built before validation, so it is recomputed even when a password check
            // ends the submit early.
            _commaSeparatedEmailList = CreateCommaSeparateEmailList();

            // The mismatch check runs before the empty check, so a blank password with a non-blank
            // confirmation reports a mismatch.
            if (ReportPassword != ReportConfirmPassword && SecuredPDFSelected == true)
            {
                await _dialogService.AlertAsync(StringResources.MatchingPassword, StringResources.GeneralErrorTitle, "OK");
                return;
            }

            if (SecuredPDFSelected && string.IsNullOrWhiteSpace(ReportPassword))
            {
                await _dialogService.AlertAsync(StringResources.PasswordEmpty, StringResources.GeneralErrorTitle, "OK");
                return;
            }

            // Duration is always Custom, with both custom dates taken from the trip, so the
            // request uses neither SelectedReportTime nor any preset range.
            ReportRequestViewModel reportRequest = new ReportRequestViewModel
            {
                SerialNumber = new List<string> { Trip.Id },
                Alarm = IsAlarmEventsSelected,
                Detail = IsDataDetailSelected,
                Graph = IsGraphSelected,
                Summary = IsSummarySelected,
                Duration = ReportDuration.Custom,
                CustomEndDate = Trip.EndDate,
                CustomStartDate = Trip.StartDate,
                Recipients = _commaSeparatedEmailList,
                ReportType = SelectedReportFormat,
                Password = SecuredPDFSelected ? ReportPassword : null
            };
            
            // ApiException is caught before Exception because it derives from it; in the other
            // order the API-specific alert would never show. A failure in the success alert or in
            // PopAsync also lands in these handlers.
            try
            {
                await _dataService.GenerateReport(reportRequest);
                await _dialogService.AlertAsync(StringResources.ReportSuccessMessage, StringResources.ReportSuccessTitle, "OK");
                // The page is popped only after a successful request; on any error the user stays
                // on the page to retry.
                await _navigationService.PopAsync();
            }
            catch (ApiException)
            {
                await _dialogService.AlertAsync(StringResources.ApiErrorMessage, StringResources.ApiErrorTitle, "OK");
            }
            catch (Exception)
            {
                await _dialogService.AlertAsync(StringResources.GeneralErrorMessage, StringResources.GeneralErrorTitle, "OK");
            }

        }
    }
    
    public class Email
    {       
        /// <summary>
        /// Holds the address exactly as passed in; the constructor does no validation, which lets
        /// the logged-in user's address be added unchecked.
        /// </summary>
        public string EmailAddress { get; set; }

        public Email(string email)
        {
            EmailAddress = email;
        }
    }
}
