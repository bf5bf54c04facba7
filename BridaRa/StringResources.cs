/*
 * Holds the app's user-facing texts as compile-time constants grouped by screen, read directly by
 * services and converters such as AuthenticationService and NullToNoneConverter. Being const, each
 * value is copied into the code that reads it when that code is built, so an edit here takes
 * effect only once the reading code is rebuilt. Most entries are whole sentences or titles; a few
 * are fragments or templates that callers must complete, and those are marked where they appear.
 */
namespace BridaRa
{
    /// <summary>
    /// User-facing strings. Temperature, Humidity and Pressure are also compared with the data type
    /// names the device cloud sends, so they must match those names exactly.
    /// </summary>
    public static class StringResources
    {
        // Common
        public const string Ok = "OK";
        public const string Yes = "Yes";
        public const string No = "No";
        /// <summary>
        /// NullToNoneConverter returns this in place of a null binding value, so an unset name
        /// shows this word rather than an empty label.
        /// </summary>
        public const string None = "None";
        public const string Edit = "Edit";
        public const string Save = "Save";
        /// <summary>
        /// A bare sentence with no subject, so it needs a title or a leading message beside it to
        /// make sense in an alert.
        /// </summary>
        public const string TryAgain = "Please try again.";
        /// <summary>
        /// RequestPasswordReset shows this title with EmailError when the e-mail is null, empty or
        /// whitespace, and then sends nothing.
        /// </summary>
        public const string GeneralErrorTitle = "Error";
        public const string GeneralErrorMessage = "Something went wrong. Please check the details and try again.";
        /// <summary>
        /// Title of the sign-in failure alert; ApiErrorMessage is its body only when the server's
        /// error content has no description.
        /// </summary>
        public const string ApiErrorTitle = "Server Error";
        public const string ApiErrorMessage = "The server could not complete the request.";
        public const string RetrieveDataErrorTitle = "Could not load data";
        public const string DeleteTitle = "Delete";
        /// <summary>
        /// Names no item, so the same text serves any deletion; a caller that wants to name the
        /// item must build its own message.
        /// </summary>
        public const string DeleteMessage = "Are you sure you want to delete this item?";

        // Page titles
        public const string DevicesPage_Title = "Devices";
        public const string InactiveDevicesPage_Title = "Inactive Devices";
        public const string UsersPage_Title = "Users";
        public const string QRPage_Title = "Scan QR Code";
        public const string AddDevicePage_Title = "Add Device";
        public const string AddDeviceAdditionalSettingsPage_PageTitle = "Device Settings";

        // Data types and units
        public const string Temperature = "Temperature";
        public const string Humidity = "Humidity";
        public const string Pressure = "Pressure";
        /// <summary>
        /// Each interval label carries its number in the text, so changing an interval means
        /// changing both this label and the value it is shown with.
        /// </summary>
        public const string FiveMinutes = "5 minutes";
        public const string TenMinutes = "10 minutes";
        public const string FifteenMinutes = "15 minutes";
        public const string ThirtyMinutes = "30 minutes";
        /// <summary>
        /// Holds no date: the text stands in where a time of last update would be shown but none
        /// exists.
        /// </summary>
        public const string UpdatedDate = "Not updated yet";

        // Alarm states
        public const string AlarmAcknowledged = "Alarm Acknowledged";
        public const string ConnectionLost = "Connection Lost";
        public const string ConnectionRestored = "Connection Restored";
        public const string LowBattery = "Low Battery";
        public const string HighTemperature = "High Reading";
        /// <summary>
        /// The texts name a reading rather than a temperature, so they read correctly for a
        /// humidity or pressure channel too.
        /// </summary>
        public const string LowTemperature = "Low Reading";
        public const string AlarmIn = "Alarm In";
        public const string AlarmOut = "Alarm Out";
        public const string NoAlarm = "No Alarm";
        public const string SettingsChanged = "Settings Changed";
        public const string DeviceCheck = "Device Check";

        // Summary
        public const string Current = "Current";
        public const string Maximum = "Maximum";
        public const string Minimum = "Minimum";
        public const string KineticMean = "Kinetic Mean";
        public const string TimeInAlarm = "Time in Alarm";

        // Device graph
        public const string DeviceGraphInfoPage_NoData = "No data for this period";
        public const string GraphError = "Graph";
        public const string GraphErrorMessage = "The graph data could not be loaded.";

        // Comments
        public const string EmptyCommentError = "Please enter a comment.";

        // Device settings
        public const string DeviceSettingsPage_Activate = "Activate";
        public const string SettingsTitle = "Settings";
        public const string SettingsSaved = "The settings have been saved.";
        public const string DeviceSettingsError = "Device settings";
        public const string DeactivateTitle = "Deactivate";
        public const string DeactivateMessage = "Are you sure you want to deactivate this device?";
        public const string LocationError = "Please select a location.";
        public const string SelectPredecessorDevice = "Please select a predecessor device.";
        /// <summary>
        /// The limit of 25 exists only as text here; the message is true only while the check that
        /// shows it uses the same number.
        /// </summary>
        public const string AliasValidation = "An alias can be at most 25 characters long.";
        /// <summary>
        /// Both end without a value or full stop, so the caller appends the model's limit, e.g.
        /// DeviceModelMin + " " + -40 reads "The minimum allowed by this device model is -40".
        /// </summary>
        public const string DeviceModelMin = "The minimum allowed by this device model is";
        public const string DeviceModelMax = "The maximum allowed by this device model is";
        public const string MinMaxCheck = "The maximum must be greater than the minimum.";
        public const string AltitudeNotApplicable = "Not applicable";
        public const string AltitudePlaceHolder = "Altitude";
        /// <summary>
        /// Tells the user to enter feet, so any use of the entered number has to treat it as feet.
        /// </summary>
        public const string Altitude_Hint = "Altitude in feet above sea level, used to correct pressure readings";

        // Add device
        public const string AddDevicePage_Continue = "Continue";
        public const string AddDevicePage_CopyFromAnotherDevice = "Copy settings from another device";
        public const string AddDeviceViewModel_NoLocationsMessage = "There are no locations to add a device to. Please add a location first.";
        public const string AddDevice_SerialNumberDeviceKeyNotValidMessage = "The serial number and device key are not valid.";
        public const string AddDevice_NameNotValidMessage = "Please enter a device name.";
        public const string AddDevice_SuccessTitle = "Device Added";
        public const string AddDevice_SuccessMessage = "The device has been added.";

        // Locations
        public const string LocationNameError = "Please enter a location name.";
        public const string Address1Error = "Please enter an address.";
        public const string CityError = "Please enter a city.";
        public const string StateError = "Please enter a state.";
        public const string ZipError = "Please enter a zip code.";
        public const string CountryError = "Please enter a country.";
        public const string LocationParentError = "Please select a valid parent location.";

        // Users
        public const string CensoredPassword = "********";
        public const string FirstNameError = "Please enter a first name.";
        public const string LastNameError = "Please enter a last name.";
        public const string PasswordError = "Please enter a password.";
        public const string ConfirmError = "Please confirm the password.";
        /// <summary>
        /// The text states a minimum of 6 characters; it stays correct only while the length rule
        /// it reports uses the same number.
        /// </summary>
        public const string PasswordLengthError = "The password must be at least 6 characters long.";
        public const string PasswordNumberError = "The password must contain a number.";
        public const string PasswordSpecialCharError = "The password must contain a special character.";
        public const string PasswordLetterError = "The password must contain a letter.";
        public const string MatchingPassword = "The passwords do not match.";
        /// <summary>
        /// Same text as PasswordError, so either can be shown for an empty password without the
        /// user seeing a difference.
        /// </summary>
        public const string PasswordEmpty = "Please enter a password.";
        public const string EmailError = "Please enter an e-mail address.";
        public const string EmailFormatMessage = "Please enter a valid e-mail address.";
        public const string PhoneFormatMessage = "Please enter a valid phone number.";
        /// <summary>
        /// A format template: string.Format(LocationCount, 3) gives "3 locations selected"; shown
        /// unformatted, the "{0}" appears literally.
        /// </summary>
        public const string LocationCount = "{0} locations selected";

        // Reports
        public const string Summary = "Summary";
        public const string AlarmEvents = "Alarm Events";
        public const string Graph = "Graph";
        public const string DataDetail = "Data Detail";
        public const string AllLocations = "All Locations";
        /// <summary>
        /// Appended rather than formatted, hence the leading space: 3 + NoOfDevices gives "3
        /// devices selected".
        /// </summary>
        public const string NoOfDevices = " devices selected";
        /// <summary>
        /// The report checks use Title and Message pairs as alert title and body; StartDateError
        /// and InvalidRangeMessage have no own title.
        /// </summary>
        public const string SelectDeviceTitle = "No Device";
        public const string SelectDeviceMessage = "Please select at least one device.";
        public const string StartDateTitle = "Start Date";
        public const string StartDateMessage = "Please select a start date.";
        public const string StartDateError = "The start date cannot be in the future.";
        public const string EndDateTitle = "End Date";
        public const string EndDateMessage = "Please select an end date.";
        public const string InvalidRangeTitle = "Invalid Range";
        public const string InvalidRangeMessage = "The start date must not be after the end date.";
        /// <summary>
        /// Tells users to separate addresses with commas, so the code that reads the entry must
        /// split on commas for the hint to hold.
        /// </summary>
        public const string EmailsEntry_Placeholder = "E-mail addresses, separated by commas";
        public const string ReportSuccessTitle = "Report Requested";
        public const string ReportSuccessMessage = "The report will be sent to the given e-mail addresses.";

        // Bluetooth
        public const string NavigationService_ProblemWithBluetooth_Title = "Bluetooth";
        public const string NavigationService_ProblemWithBluetooth_Message = "Bluetooth is not available on this device.";
        public const string Bluetooth_EnableBluetooth_Title = "Bluetooth is off";
        public const string Bluetooth_EnableBluetooth_Message = "Please turn on Bluetooth to scan for loggers.";
    }
}
