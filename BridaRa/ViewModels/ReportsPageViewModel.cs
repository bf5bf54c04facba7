/*
 * Collects the choices for an emailed device report and sends them as one request. OnNavigatedTo
 * loads devices and locations, and ShowLocationsActionSheet filters the device list by location.
 * SelectDevice and SelectAllDevices toggle Selected flags on the device items and keep
 * SelectedDevicesCount, SelectedDevice and SelectedDeviceString in step. Recipients build up in
 * Emails from the entry field through the text-changed and completed commands. SendReportAsync
 * first moves any pending entry text into the recipient list. It then runs its checks in a fixed
 * order and stops at the first failure with an alert. When all checks pass it sends the request
 * and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.Xamarin.Device;
using Common.Xamarin.Report;
using Refit;
using BridaRa.Helper;
using BridaRa.Models;
using BridaRa.Services;
using BridaRa.Views;
using Xamarin.Forms;
using DeviceCloud.Domain;
using Common.Xamarin.UserDialogs;
using EmailValidation;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace BridaRa.ViewModels
{
    public class ReportsPageViewModel : Common.Xamarin.Utils.BaseViewModel
    {
        private readonly NavigationService _navigationService;
        private readonly IDataService _dataService;
        private readonly IUserDialogs _userDialogs;
        private readonly IAuthenticationService _authenticationService;
        public Command<object> DeleteEmailCommand;
        public Command EmailEntryTextChangedCommand;
        public Command EmailEntryCompletedCommand;
        /// <summary>
        /// Recipient string built at the start of SendReportAsync and passed on as the request's
        /// Recipients.
        /// </summary>
        private string _commaSeparatedEmailList;
        private ObservableCollection<Email> _emails;

        /// <summary>
        /// Four report sections, with Summary preselected to match the initial true value of
        /// _isSummarySelected; nothing in this class reads or updates these items after they are
        /// created.
        /// </summary>
        public List<ReportItem> ReportItems { get; } = new List<ReportItem>()
        {
            new ReportItem()
            {
                Name = StringResources.Summary, Selected = true
            },
            new ReportItem()
            {
                Name = StringResources.AlarmEvents, Selected = false
            },
            new ReportItem()
            {
                Name = StringResources.Graph, Selected = false
            },
            new ReportItem()
            {
                Name = StringResources.DataDetail, Selected = false
            }
        };

        private bool _isSummarySelected = true;
        /// <summary>
        /// Both dates start as today at midnight. With no device passed in, the label shows the
        /// default count of zero. With a device, SelectedLocation is a placeholder that holds only
        /// the device's location name, and the label is the device name, or its serial number when
        /// the name is null or empty. Emails starts with the logged-in user's address, so
        /// LoggedInUser must be set before construction.
        /// </summary>
        public ReportsPageViewModel(NavigationService navigationService,
            IUserDialogs userDialogs,
            IDataService dataService,
            IAuthenticationService authenticationService, DeviceViewModel selectedDevice = null)
        {
            _navigationService = navigationService;
            _dataService = dataService;
            _userDialogs = userDialogs;
            _authenticationService = authenticationService;
            StartDate = System.DateTime.Today;
            EndDate = System.DateTime.Today;
            if (selectedDevice == null)
            {
                SelectedDeviceString = $"{SelectedDevicesCount}{StringResources.NoOfDevices}";
            }
            else
            {
                SelectedDevice = selectedDevice;
                SelectedLocation = new Common.Xamarin.User.Location.LocationViewModel()
                {
                    Name = selectedDevice.LocationName
                };
                SelectedDevicesCount = 1;
                SelectedDeviceString = selectedDevice.Name == null || selectedDevice.Name.Equals("")
                    ? selectedDevice.SerialNumber
                    : selectedDevice.Name;
            }
            // Every text change may split off a finished address, and completing the entry adds
            // whatever has been typed.
            EmailEntryTextChangedCommand = new Command(CheckEmailEntered);
            EmailEntryCompletedCommand = new Command(HandleEmailEntryCompleted);
            DeleteEmailCommand = new Command<object>(RemoveRecipientEmail);
            Emails = new ObservableCollection<Email>();
            Emails.Add(new Email(_authenticationService.LoggedInUser.Email));
            SelectedDevicesCount = 0;
        }

        public void HandleEmailEntryCompleted()
        {
            AddToEmailList(EmailText);
        }

        public void CheckEmailEntered()
        {
            // Text of three characters or fewer is ignored, so a trailing space or comma on very
            // short input stays in the field.
            if(EmailText.Length <= 3) return;
            // A trailing space or comma ends an address. Typing a valid address and then a comma
            // strips the comma, adds the address and clears the field. An invalid address leaves
            // the text, comma included, in the entry.
            if (EmailText[EmailText.Length - 1] == ' ' || EmailText[EmailText.Length -1 ] == ',')
            {
                string email = EmailText.Substring(0, EmailText.Length-1);  
                AddToEmailList(email);
            }
        }

        /// <summary>
        /// Adds the address only if EmailValidator accepts it, and clears the entry field only in
        /// that case, so rejected input stays in the field to be corrected. Duplicates are not
        /// checked, so the same address can be listed twice.
        /// </summary>
        public void AddToEmailList(string email)
        {
            // An ArgumentNullException from validation is caught and leaves Emails and the field
            // unchanged.
            try
            {
                if (EmailValidator.Validate(email))
                {
                    Emails.Add(new Email(email));
                    EmailText = "";
                }
            }
            catch(ArgumentNullException ex)
            {

            }
        }

        /// <summary>
        /// The command parameter must be an Email; Remove drops the first entry that is equal to
        /// it.
        /// </summary>
        public void RemoveRecipientEmail(object param)
        {
             Email email = (Email) param;
             Emails.Remove(email);
        }

        /// <summary>
        /// Called at send time. It first tries to add the text still in the entry field, so an
        /// address typed without a trailing comma is kept. It then joins all recipients with
        /// commas: recipients A and B give "A,B" once the trailing comma is cut. An empty list
        /// yields an empty string.
        /// </summary>
        public string CreateCommaSeparateEmailList()
        {
            AddToEmailList(EmailText);
            var result = "";
            
            foreach (Email email in Emails)
            {
                result = result + email.EmailAddress + ",";
            }

            return result.Length > 0 ? result.Substring(0, result.Length - 1) : result;
        }

        public ObservableCollection<Email> Emails
        {
            get => _emails;
            set
            {
                SetProperty(ref _emails, value);
            }
        }

        public bool IsSummarySelected
        {
            get => _isSummarySelected;
            set
            {
                SetProperty(ref _isSummarySelected, value);
            }
        }

        private bool _isAlarmEventsSelected;

        public bool IsAlarmEventsSelected
        {
            get => _isAlarmEventsSelected;
            set
            {
                SetProperty(ref _isAlarmEventsSelected, value);
            }
        }

        private bool _isGraphSelected;
        public bool IsGraphSelected
        {
            get => _isGraphSelected;
            set
            {
                SetProperty(ref _isGraphSelected, value);
            }
        }
        private bool _isDataDetailSelected;
        public bool IsDataDetailSelected
        {
            get => _isDataDetailSelected;
            set
            {
                SetProperty(ref _isDataDetailSelected, value);
            }
        }

        private DeviceViewModel _selectedDevice;
        public DeviceViewModel SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                SetProperty(ref _selectedDevice, value);
            }
        }

        private Common.Xamarin.User.Location.LocationViewModel _selectedLocation;
        public Common.Xamarin.User.Location.LocationViewModel SelectedLocation
        {
            get => _selectedLocation;
            set
            {
                SetProperty(ref _selectedLocation, value);
            }
        }

        private List<LocationItem> _locations;
        public List<LocationItem> Locations
        {
            get => _locations;
            set
            {
                SetProperty(ref _locations, value);
            }
        }
        /// <summary>
        /// _allDevices keeps the full loaded list. Devices is what the view shows: either that same
        /// list or a subset filtered by location. Both hold the same DeviceItem objects, so
        /// Selected flags persist across filters.
        /// </summary>
        private List<DeviceItem> _allDevices;
        private List<DeviceItem> _devices;
        public List<DeviceItem> Devices
        {
            get => _devices;
            set
            {
                SetProperty(ref _devices, value);
            }
        }

        private System.DateTime _startDate;
        public System.DateTime StartDate
        {
            get => _startDate;
            set
            {
                SetProperty(ref _startDate, value);
            }
        }

        private System.DateTime _endDate;
        public System.DateTime EndDate
        {
            get => _endDate;
            set
            {
                SetProperty(ref _endDate, value);
            }
        }

        private ReportDuration _selectedReportTime;
        public ReportDuration SelectedReportTime
        {
            get => _selectedReportTime;
            set => SetProperty(ref _selectedReportTime, value);
        }

        private string _emailText;

        public string EmailText
        {
            get => _emailText;
            set
            {
                SetProperty(ref _emailText, value);
            }
        }

        /// <summary>
        /// Used only for EncryptedPdf; SendReportAsync clears it for every other format.
        /// </summary>
        private string _reportPassword;

        public string ReportPassword
        {
            get => _reportPassword;
            set => SetProperty(ref _reportPassword, value);
        }

        private string _reportConfirmPassword;

        public string ReportConfirmPassword
        {
            get => _reportConfirmPassword;
            set => SetProperty(ref _reportConfirmPassword, value);
        }
        
        private ReportType _selectedReportFormat;
        public ReportType SelectedReportFormat
        {
            get => _selectedReportFormat;
            set
            {
                SetProperty(ref _selectedReportFormat, value);
            }
        }

        private string _selectedDeviceString;

        public string SelectedDeviceString
        {
            get => _selectedDeviceString;
            set
            {
                SetProperty(ref _selectedDeviceString, value);
            }
        }

        /// <summary>
        /// Number of devices picked through SelectDevice or SelectAllDevices, shown in
        /// SelectedDeviceString.
        /// </summary>
        private int _selectedDevicesCount;
        public int SelectedDevicesCount
        {
            get => _selectedDevicesCount;
            set
            {
                SetProperty(ref _selectedDevicesCount, value);
            }
        }
        /// <summary>
        /// Loads active and inactive devices (the boolean argument) plus all locations while the
        /// loading indicator shows. Each device gets a display name that falls back to its serial
        /// number, and the list is sorted by that name.
        /// </summary>
        public override async void OnNavigatedTo()
        {
            await _userDialogs.HandleRequestsAsync(RequestLoadingIndicator.Show, async () =>
            {
                var activeDevices = await _dataService.GetDevices(0, 0, true);
                var inactiveDevices = await _dataService.GetDevices(0, 0, false);
                var locations = await _dataService.GetAllLocations();
                Devices = _allDevices = activeDevices.Concat(inactiveDevices).Select(dev => new DeviceItem()
                {
                    Device = dev,
                    Name = string.IsNullOrEmpty(dev.Name) ? dev.SerialNumber : dev.Name,
                }).OrderBy(deviceItem => deviceItem.Name).ToList();
                // When no locations come back, Locations stays null and the action sheet offers
                // only Cancel. Otherwise locations without a name are dropped before the menu is
                // built.
                if (locations.Any())
                {
                    locations = locations.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
                    List<LocationItem> menuLocations = locations.Select(loc => new LocationItem()
                    {
                        Location = loc, Name = loc.Name
                    }).ToList();
                    LocationItem allLocationsItem = new LocationItem()
                    {
                        Name = StringResources.AllLocations,
                        Location = new Common.Xamarin.User.Location.LocationViewModel()
                        {
                            Name = StringResources.AllLocations
                        },
                        Selected = true,
                        TextColor = AppStyles.TextGreyActive
                    };
                    // The all-locations entry must stay at index 0: ShowLocationsActionSheet
                    // compares against Locations[0] to show every device.
                    menuLocations.Insert(0, allLocationsItem);
                    Locations = menuLocations;
                    SelectedLocation = allLocationsItem.Location;
                }
            });
        }

        /// <summary>
        /// Offers one option per entry in Locations. Picking one moves the selected flag and
        /// colours to it and sets SelectedLocation. It then rebuilds Devices from _allDevices: the
        /// first entry keeps every device, and any other keeps only devices whose LocationId equals
        /// that location's Id.
        /// </summary>
        public void ShowLocationsActionSheet()
        {
            var config = new ActionSheetConfig() {Title = "Select a Location"};
            if (Locations != null && Locations.Count > 0)
            {
                foreach (LocationItem location in Locations)
                {
                    config.Add(location.Location.Name, () =>
                    {
                        foreach (var loc in Locations)
                        {
                            loc.Selected = false;
                            loc.TextColor = AppStyles.FormsBlue;
                        }

                        location.Selected = true;
                        location.TextColor = AppStyles.TextGreyActive;
                        SelectedLocation = location.Location;
                        // Filtering changes only which items are listed. Devices selected under
                        // another location keep Selected set but drop out of Devices, and
                        // SendReportAsync reads only Devices.
                        Devices = _allDevices.Where(d => location == Locations[0] || d.Device.LocationId == location.Location.Id).ToList();
                    });
                }
            }
            config.SetCancel("Cancel");
            _userDialogs.ActionSheet(config);
        }

        /// <summary>
        /// Toggles one device. The count moves by one either way, and SelectedDevice becomes null
        /// when the count reaches zero, the state SendReportAsync rejects. For example, selecting
        /// two devices and then deselecting one leaves a count of 1 and a label of "1" followed by
        /// the NoOfDevices text.
        /// </summary>
        public void SelectDevice(DeviceItem device)
        {
            if (device.Selected)
            {
                SelectedDevicesCount--;
                SelectedDevice = SelectedDevicesCount == 0 ? null: device.Device;
                device.Selected = false;
                device.TextColor = AppStyles.LightGreyInactive;
            }
            else
            {
                SelectedDevicesCount++;
                SelectedDevice = device.Device;
                device.Selected = true;
                device.TextColor = AppStyles.TextGreyActive;
            }

            SelectedDeviceString = $"{SelectedDevicesCount}{StringResources.NoOfDevices}";
        }

        /// <summary>
        /// Marks every listed device as selected and sets the count to the list size, replacing any
        /// earlier count rather than adding to it. An empty list sets the count to 0 and
        /// SelectedDevice to null.
        /// </summary>
        public void SelectAllDevices()
        {
            foreach(DeviceItem device in Devices)
            {
                device.Selected = true;
                device.TextColor = AppStyles.FormsBlue;
            }
            SelectedDeviceString = $"{Devices.Count}{StringResources.NoOfDevices}";
            SelectedDevicesCount = Devices.Count;
            SelectedDevice = Devices.Any() ? Devices.First().Device : null;
        }

        public async Task SendReportAsync()
        {
            // The recipient list is built before any check runs, so pending entry text moves into
            // Emails even when a later check fails.
            _commaSeparatedEmailList = CreateCommaSeparateEmailList();
            var selectedReportFormat = SelectedReportFormat;
            if (SelectedDevice == null)
            {
                await _userDialogs.AlertAsync(StringResources.SelectDeviceMessage, StringResources.SelectDeviceTitle, "OK");
                return;
            }

            if (SelectedReportTime == ReportDuration.CustomPeriod)
            {
                // Rejects a custom start date more than one day ahead of now. At 10:00 today, a
                // start of tomorrow minus one day is today's midnight, which passes. A start of
                // the day after tomorrow gives tomorrow's midnight, which fails.
                if (StartDate.Subtract(TimeSpan.FromDays(1)) > System.DateTime.Now)
                {
                    await _userDialogs.AlertAsync(StringResources.StartDateError, StringResources.StartDateTitle, "OK");
                    return;
                }
            }
            // These bound checks apply only to a custom period. StartDate and EndDate start as
            // today, so the checks trip only when the dates are set to these extremes.
            if (SelectedReportTime == ReportDuration.CustomPeriod && StartDate == System.DateTime.MinValue)
            {
                await _userDialogs.AlertAsync(StringResources.StartDateMessage, StringResources.StartDateTitle, "OK");
                return;
            }
            if (SelectedReportTime == ReportDuration.CustomPeriod && EndDate == System.DateTime.MaxValue)
            {
                await _userDialogs.AlertAsync(StringResources.EndDateMessage, StringResources.EndDateTitle, "OK");
                return;
            }
            // Runs for every duration and compares dates only, so equal start and end days pass.
            if (StartDate.Date > EndDate.Date)
            {
                await _userDialogs.AlertAsync(StringResources.InvalidRangeMessage, StringResources.InvalidRangeTitle, "OK");
                return;
            }
            // Mismatch is checked before emptiness, so two different passwords report the mismatch
            // even when one of them is blank.
            if (ReportPassword != ReportConfirmPassword && selectedReportFormat == ReportType.EncryptedPdf)
            {
                await _userDialogs.AlertAsync(StringResources.MatchingPassword, StringResources.GeneralErrorTitle, "OK");
                return;
            }
            if (selectedReportFormat == ReportType.EncryptedPdf && string.IsNullOrWhiteSpace(ReportPassword))
            {
                await _userDialogs.AlertAsync(StringResources.PasswordEmpty, StringResources.GeneralErrorTitle, "OK");
                return;
            }

            // An empty section choice is rejected only for the Pdf and EncryptedPdf formats; other
            // formats go ahead with no sections.
            if (!IsSummarySelected && !IsAlarmEventsSelected && !IsGraphSelected && !IsDataDetailSelected)
            {
                if (selectedReportFormat == ReportType.Pdf || selectedReportFormat == ReportType.EncryptedPdf)
                {
                    await _userDialogs.AlertAsync($"At least one report type is required", StringResources.GeneralErrorTitle, "OK");
                    return;
                }
            }
            // Refit's ApiException gets the API error alert and any other failure gets the general
            // alert; in both cases the page stays open.
            try
            { 
                // An encrypted report is sent as Pdf with a non-empty password, so no request
                // carries EncryptedPdf; other formats send an empty password.
                if (selectedReportFormat == ReportType.EncryptedPdf)
                {
                    selectedReportFormat = ReportType.Pdf;
                }
                else
                {
                    ReportPassword = "";
                }

                // Serial numbers come from the selected items in the listed Devices. If none is
                // selected, SelectedDevice, non-null by the first check, is sent alone; this is
                // the path for a device passed to the constructor.
                List<string> selectedDevices = Devices?.Where(deviceItem => deviceItem.Selected)
                    .Select(deviceItem => deviceItem.Device.SerialNumber).ToList();
                if (selectedDevices == null)
                {
                    selectedDevices = new List<string>();
                }
                if (!selectedDevices.Any() && SelectedDevice != null)
                {
                    selectedDevices.Add(SelectedDevice.SerialNumber);
                }
                // The end moves to the last second of its day, so an end date of the 5th covers up
                // to 23:59:59 on the 5th; the start is the first moment of its day.
                var reportRequest = new ReportRequestViewModel
                {
                    SerialNumber = selectedDevices,
                    Alarm = IsAlarmEventsSelected,
                    Detail = IsDataDetailSelected,
                    Graph = IsGraphSelected,
                    Summary = IsSummarySelected,
                    Duration = SelectedReportTime,
                    CustomEndDate = EndDate.Date.AddHours(23).AddMinutes(59).AddSeconds(59),
                    CustomStartDate = StartDate.Date,
                    Recipients = _commaSeparatedEmailList,
                    RequestCreated = System.DateTime.Now.ToLocalTime(),
                    Requestor = _authenticationService.LoggedInUser.Username,
                    ReportType = selectedReportFormat,
                    Password = ReportPassword
                };
                // The success alert is awaited before the page is popped.
                await _dataService.GenerateReport(reportRequest);
                await _userDialogs.AlertAsync(
                    StringResources.ReportSuccessMessage,
                    StringResources.ReportSuccessTitle,
                    "OK");
                await _navigationService.PopAsync();
            }
            catch (ApiException apiException)
            {
                await _userDialogs.AlertAsync(StringResources.ApiErrorMessage,
                    StringResources.ApiErrorTitle, "OK");
            }
            catch (Exception e)
            {
                await _userDialogs.AlertAsync(StringResources.GeneralErrorMessage,
                    StringResources.GeneralErrorTitle, "OK");
            }
        }
    }
}
