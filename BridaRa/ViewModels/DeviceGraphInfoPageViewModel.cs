/*
 * Shows a graph of one channel's readings for one device over a day, month or year, along with
 * battery and wifi status. Navigation runs RefreshCommand, which resolves the device summary,
 * builds the channel list once, colours each channel, copies the device settings and then loads
 * graph points for the current channel and time frame. The time-frame and next/previous commands
 * change the shared _graphTimeFrame or _currentChannel and reload through LoadGraphData, which
 * runs GetData under a loading mask. GetData reads _settingsList, which only LoadDeviceData fills,
 * so a refresh must run before any graph load. After points are added, SetMinAndMaxAlarmValues
 * sizes the y axis from the data and the alarm band.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.DeviceCloud.APIClient.Models;
using Common.Xamarin.Device;
using Common.Xamarin.Device.Channel;
using Common.Xamarin.Device.Setting;
using Common.Xamarin.Device.Summary;
using Common.Xamarin.User.Preferences;
using Common.Xamarin.Utils;
using DeviceCloud.Domain;
using Newtonsoft.Json;
using Refit;
using BridaRa.Enums;
using BridaRa.Graphs;
using BridaRa.Helper;
using BridaRa.Services;
using Xamarin.Forms;
namespace BridaRa.ViewModels
{
    public class DeviceGraphInfoPageViewModel : BaseViewModel, IRefreshData
    {
        #region Fields

        /// <summary>
        /// Channel whose data GetData fetches. SetupInit gives it a placeholder named
        /// Sensors.Sensor1 until the first LoadDeviceData replaces it with the device's first
        /// channel. The next/previous handlers keep it equal to SelectedChannel.
        /// </summary>
        private ChannelStateViewModel _currentChannel;
        /// <summary>
        /// Time frame reused by refreshes and channel switches. It starts as OneDay, is set by the
        /// day/month/year handlers and is set again in LoadGraphData.
        /// </summary>
        private GraphTimeFrame _graphTimeFrame;
        /// <summary>
        /// Copy of the device settings taken on each LoadDeviceData. GetData and
        /// SetMinAndMaxAlarmValues look up the current channel's entry by ChannelName with First,
        /// which throws when nothing matches.
        /// </summary>
        private List<DeviceSettingViewModel> _settingsList;
        private IUserDialogs _dialogService;
        /// <summary>
        /// Its DeviceSummary is either reused or overwritten by LoadDeviceData, and its
        /// DeviceSettings are copied into _settingsList.
        /// </summary>
        private readonly DeviceViewModel _device;
        private readonly IDataService _dataService;
        /// <summary>
        /// Used only in GetData, to read the logged-in user's unit preferences.
        /// </summary>
        private readonly IAuthenticationService _authenticationService;
        private readonly NavigationService _navigationService;

        private bool _showAllViews = true;
        private bool _oneDaySelected = true;
        private Color _batteryIconColor;
        private Color _wifiIconColor;
        private string _wifiIcon;
        private string _batteryIcon;
        private bool _showNoDataView;
        private ObservableCollection<GraphDataModel> _sfDataPoints;
        private ObservableCollection<GraphDataModel> _sfDeviceCheck;
        private ObservableCollection<GraphDataModel> _sfSettingsChanged;
        private bool _oneMonthSelected;
        private bool _oneYearSelected;
        private Color _stripFillColor;
        private ChannelStateViewModel _selectedChannel;
        private ObservableCollection<ChannelStateViewModel> _channels;
        private DeviceSummaryViewModel _selectedDevice;
        private double _minAlarm;
        private double _maxAlarm;
        private string _maxAlarmWithLabel;
        private string _minAlarmWithLabel;
        /// <summary>
        /// Y-axis bounds, written only by SetMinAndMaxAlarmValues.
        /// </summary>
        private double _graphMaxBoundary;
        private double _graphMinBoundary;
        private string _unitLabel;
        private bool _showChannels = true;
        private DateTime _dateTimeStart;
        private DateTime _dateTimeEnd;
        private string _yAxisTitle;

        #endregion

        #region Commands

        public Command RefreshCommand { get; }
        public Command OneDayCommand { get; }
        public Command OneMonthCommand { get; }
        public Command OneYearCommand { get; }
        public Command NextChannelCommand { get; }
        public Command PreviousChannelCommand { get; }

        #endregion

        #region Constructor / Life Cycle Overrides

        /// <summary>
        /// SfDataPoints starts empty so bindings have a collection before the first load. SetupInit
        /// runs before the commands are built, so the default channel and the one-day frame are
        /// already in place. Nothing is fetched here; loading starts in OnNavigatedTo.
        /// </summary>
        public DeviceGraphInfoPageViewModel(IAuthenticationService authenticationService, NavigationService navService, DeviceViewModel device, Acr.UserDialogs.IUserDialogs userDialogs, IDataService dataService)
        {
            _authenticationService = authenticationService;
            _navigationService = navService;
            _device = device;
            _dataService = dataService;
            SfDataPoints = new ObservableCollection<GraphDataModel>();
            _dialogService = userDialogs;
            SetupInit();
            OneDayCommand = new Command(DoOneDay);
            OneMonthCommand = new Command(DoOneMonth);
            OneYearCommand = new Command(DoOneYear);
            NextChannelCommand = new Command(DoNextChannel);
            PreviousChannelCommand = new Command(DoPreviousChannel);
            RefreshCommand = new Command(DoRefresh);

            // Until a summary loads, both status icons show fixed default glyphs in gray.
            // LoadDeviceData then replaces them with glyphs and colours chosen from the readings.
            StripFillColor = Color.FromRgba(0.92, 0.97, 1, 0.5);
            WifiIconUnicode = "\uF1EB";
            BatteryIconUnicode = "\uF240";
            WifiIconColor = Color.Gray;
            BatteryIconColor = Color.Gray;
        }

        #endregion


        #region Properties

        public Color BatteryIconColor
        {
            get { return _batteryIconColor; }
            set { SetProperty(ref _batteryIconColor, value); }
        }

        public Color WifiIconColor
        {
            get { return _wifiIconColor; }
            set { SetProperty(ref _wifiIconColor, value); }
        }


        public string WifiIconUnicode
        {
            get { return _wifiIcon; }
            set { SetProperty(ref _wifiIcon, value); }
        }

        public string BatteryIconUnicode
        {
            get { return _batteryIcon; }
            set { SetProperty(ref _batteryIcon, value); }
        }

        public bool ShowAllViews
        {
            get { return _showAllViews; }
            set { SetProperty(ref _showAllViews, value); }
        }

        /// <summary>
        /// GetData sets this to true when the fetch for the current channel and frame returns no
        /// points.
        /// </summary>
        public bool ShowNoDataView
        {
            get { return _showNoDataView; }
            set
            {
                SetProperty(ref _showNoDataView, value);
            }
        }

        public ObservableCollection<GraphDataModel> SfDataPoints
        {
            get { return _sfDataPoints; }
            set { SetProperty(ref _sfDataPoints, value); }
        }

        public ObservableCollection<GraphDataModel> SfDeviceCheck
        {
            get { return _sfDeviceCheck; }
            set { SetProperty(ref _sfDeviceCheck, value); }
        }

        public ObservableCollection<GraphDataModel> SfSettingsChanged
        {
            get { return _sfSettingsChanged; }
            set { SetProperty(ref _sfSettingsChanged, value); }
        }

        /// <summary>
        /// Starts true to match the OneDay default in SetupInit, so the first tap on the day button
        /// does nothing.
        /// </summary>
        public bool OneDaySelected
        {
            get { return _oneDaySelected; }
            set
            {
                SetProperty(ref _oneDaySelected, value);
            }
        }

        public bool OneMonthSelected
        {
            get { return _oneMonthSelected; }
            set
            {
                SetProperty(ref _oneMonthSelected, value);
            }
        }

        public bool OneYearSelected
        {
            get { return _oneYearSelected; }
            set
            {
                SetProperty(ref _oneYearSelected, value);
            }
        }

        public Color StripFillColor
        {
            get { return _stripFillColor; }
            set { SetProperty(ref _stripFillColor, value); }
        }
        public ChannelStateViewModel SelectedChannel
        {
            get { return _selectedChannel; }
            set { SetProperty(ref _selectedChannel, value); }
        }

        public ObservableCollection<ChannelStateViewModel> Channels
        {
            get { return _channels; }
            set { SetProperty(ref _channels, value); }
        }

        public DeviceSummaryViewModel SelectedDevice
        {
            get { return _selectedDevice; }
            set { SetProperty(ref _selectedDevice, value); }
        }

        /// <summary>
        /// Also raises WidthAlarm, because that property is computed from both limits and has no
        /// field of its own.
        /// </summary>
        public double MinAlarm
        {
            get { return _minAlarm; }
            set
            {
                SetProperty(ref _minAlarm, value);
                RaisePropertyChanged(nameof(WidthAlarm));
            }
        }

        public double MaxAlarm
        {
            get { return _maxAlarm; }
            set
            {
                SetProperty(ref _maxAlarm, value); RaisePropertyChanged(nameof(WidthAlarm));
            }
        }

        /// <summary>
        /// Height of the alarm band. For example, Min 2 and Max 8 give 6.
        /// </summary>
        public double WidthAlarm
        {
            get
            {
                return MaxAlarm - MinAlarm;
            }
        }

        public string MaxAlarmWithLabel
        {
            get { return _maxAlarmWithLabel; }
            set { SetProperty(ref _maxAlarmWithLabel, value); }
        }

        public string MinAlarmWithLabel
        {
            get { return _minAlarmWithLabel; }
            set { SetProperty(ref _minAlarmWithLabel, value); }
        }

        public double GraphMaxBoundary
        {
            get { return _graphMaxBoundary; }
            set { SetProperty(ref _graphMaxBoundary, value); }
        }

        public double GraphMinBoundary
        {
            get { return _graphMinBoundary; }
            set { SetProperty(ref _graphMinBoundary, value); }
        }

        public string UnitLabel
        {
            get { return _unitLabel; }
            set { SetProperty(ref _unitLabel, value); }
        }

        public bool ShowChannels
        {
            get { return _showChannels; }
            set { SetProperty(ref _showChannels, value); }
        }


        public DateTime DateTimeStart
        {
            get { return _dateTimeStart; }
            set { SetProperty(ref _dateTimeStart, value); }
        }

        public DateTime DateTimeEnd
        {
            get { return _dateTimeEnd; }
            set { SetProperty(ref _dateTimeEnd, value); }
        }

        public String YAxisTitle
        {
            get { return _yAxisTitle; }
            set { SetProperty(ref _yAxisTitle, value); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the starting channel and frame, both of which the first LoadDeviceData may replace.
        /// </summary>
        private void SetupInit()
        {
            _currentChannel = new ChannelStateViewModel { Name = Helper.Sensors.Sensor1 };
            _graphTimeFrame = GraphTimeFrame.OneDay;
        }

        /// <summary>
        /// Every arrival on the page triggers a refresh; DoRefresh drops it while IsBusy is set.
        /// </summary>
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            RefreshCommand.Execute(null);
        }

        /// <summary>
        /// Picks one of five glyphs by signal strength: at or below 0, above 0 up to 20, above 20
        /// up to 40, above 40 up to 85, and above 85. For example, 30 falls in the third band and
        /// 85 in the fourth.
        /// </summary>
        private string GetWifiIconUnicode(double wifiStrength)
        {
            if (wifiStrength <= 0)
            {
                return "\uF695";
            }

            if (wifiStrength > 0 && wifiStrength <= 20)
            {
                return "\uF68D";
            }

            if (wifiStrength > 20 && wifiStrength <= 40)
            {
                return "\uF68E";
            }

            if (wifiStrength > 40 && wifiStrength <= 85)
            {
                return "\uF68F";
            }

            return "\uF012";
        }

        /// <summary>
        /// Red at 25 or below, orange above 25 up to 45, green above 45. For example, 45 gives
        /// orange and 45.5 gives green. These cut points differ from the glyph bands, so colour and
        /// glyph change at different strengths.
        /// </summary>
        private Color GetWifiColor(double wifiStrength)
        {
            if (wifiStrength <= 25)
            {
                return Color.Red;
            }

            if (wifiStrength > 25 && wifiStrength <= 45)
            {
                return Color.Orange;
            }

            return Color.Green;
        }

        /// <summary>
        /// Same banding as the wifi glyphs with cut points 0, 30, 60 and 90. For example, 75 falls
        /// in the fourth band, and above 90 returns the glyph set in the constructor.
        /// </summary>
        private string GetBatteryIconUnicode(double batteryValue)
        {
            if (batteryValue <= 0)
            {
                return "\uF377";
            }

            if (batteryValue > 0 && batteryValue <= 30)
            {
                return "\uF243";
            }

            if (batteryValue > 30 && batteryValue <= 60)
            {
                return "\uF242";
            }

            if (batteryValue > 60 && batteryValue <= 90)
            {
                return "\uF241";
            }

            return "\uF240";
        }

        /// <summary>
        /// Uses the same cut points as GetWifiColor: 25 and below is red, up to 45 is orange, and
        /// anything higher is green.
        /// </summary>
        private Color GetBatteryColor(double batteryValue)
        {
            if (batteryValue <= 25)
            {
                return Color.Red;
            }

            if (batteryValue > 25 && batteryValue <= 45)
            {
                return Color.Orange;
            }

            return Color.Green;
        }

        /// <summary>
        /// Resolves the device summary, updates the status icons and channel colours, reads the
        /// selected channel's alias and then loads the graph. The finally block clears IsBusy on
        /// every path, including the early return when no summary is available.
        /// </summary>
        private async Task LoadDeviceData(string serialNumber)
        {
            try
            {
                IsBusy = true;

                // A fresh summary is fetched only when none is cached, it has no channels, its
                // first channel still shows the placeholder reading, or the device has lost
                // connectivity. Otherwise the cached summary is reused. A fetched summary is also
                // stored on _device.
                if (_device.DeviceSummary == null || !_device.DeviceSummary.Channels.Any() || _device.DeviceSummary.Channels[0].Reading == "Loading.." || _device.HasLostConnectivity)
                {
                    using (UserDialogs.Instance.Loading(showMask: true))
                    {
                        SelectedDevice = _device.DeviceSummary = await _dataService.GetLatestDeviceData(serialNumber).ConfigureAwait(true);
                    }
                }
                else
                {
                    SelectedDevice = _device.DeviceSummary;
                }

                // With no summary, icons, channels and graph stay as they were.
                if (SelectedDevice == null)
                {
                    return;
                }

                BatteryIconUnicode = GetBatteryIconUnicode(SelectedDevice.Battery);
                WifiIconUnicode = GetWifiIconUnicode(SelectedDevice.WifiStrength);
                WifiIconColor = GetWifiColor(SelectedDevice.WifiStrength);
                BatteryIconColor = GetBatteryColor(SelectedDevice.Battery);

                // The channel list is built only on the first successful load. Later refreshes
                // recolour the same collection and keep the current selection.
                if (Channels == null)
                {
                    Channels = new ObservableCollection<ChannelStateViewModel>(SelectedDevice.Channels);
                    _currentChannel = Channels.FirstOrDefault();
                    SelectedChannel = _currentChannel;
                }

                foreach (var channel in Channels)
                {
                    // Configured, Ok and Limbo count as Selected (green), and any other alarm
                    // state becomes PartialAlarm (orange). Because this loop never assigns
                    // Unselected, the title colour comes out Blue for each channel.
                    channel.ChannelSelection = channel.AlarmState == DeviceCloud.Domain.AlarmState.Configured ||
                                               channel.AlarmState == DeviceCloud.Domain.AlarmState.Ok ||
                                               channel.AlarmState == DeviceCloud.Domain.AlarmState.Limbo
                        ? ChannelSelection.Selected
                        : ChannelSelection.PartialAlarm;
                    channel.ChannelTitleColor = channel.ChannelSelection == ChannelSelection.Unselected
                        ? Helper.AppStyles.LightGreyInactive
                        : Helper.AppStyles.Blue;
                    channel.ChannelReadingColor = GetChannelColor(channel);
                }

                // Settings are re-read on each refresh. Only the selected channel's alias is set
                // here, falling back to the channel name when the alias is empty; other channels
                // get theirs when the user steps to them.
                _settingsList = _device.DeviceSettings.ToList();
                var channelSetting = _settingsList.FirstOrDefault(x => x.ChannelName == SelectedChannel?.Name);
                if (channelSetting != null)
                {
                    if (!string.IsNullOrEmpty(channelSetting.Alias))
                    {
                        SelectedChannel.Alias = channelSetting.Alias;
                    }
                    else
                    {
                        SelectedChannel.Alias = channelSetting.ChannelName;
                    }
                }

                // This call comes before the graph load, so SfDataPoints holds the previous points
                // or none. With none, the Min call inside it throws after the limits and labels
                // are set, and the axis bounds keep their old values; GetData calls it again once
                // points exist.
                SetMinAndMaxAlarmValues();
                await LoadGraphData(_graphTimeFrame).ConfigureAwait(true);
            }
            catch (ApiException apiEx)
            {
                // Shows the server's error description when the response body carries one, and a
                // generic message otherwise.
                string errorMessage = StringResources.ApiErrorMessage;
                if (apiEx.HasContent)
                {
                    var errorContent = ApiError.FromContent(apiEx.Content);
                    if (!string.IsNullOrWhiteSpace(errorContent?.ErrorDescription))
                    {
                        errorMessage = errorContent.ErrorDescription;
                    }
                }

                await _dialogService.AlertAsync(errorMessage, StringResources.ApiErrorTitle, "OK").ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                await _dialogService.AlertAsync(StringResources.GraphError, StringResources.GraphErrorMessage, "OK").ConfigureAwait(true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Records the frame so later refreshes and channel switches reuse it. GetData then runs
        /// under a masked loading indicator, and the using block dismisses the indicator even if
        /// GetData throws. GetData reports its own failures and returns null, which is ignored
        /// here.
        /// </summary>
        private async Task LoadGraphData(GraphTimeFrame graphTimeFrame)
        {
            _graphTimeFrame = graphTimeFrame;

            try
            {
                using (var loadingIndicator = UserDialogs.Instance.Loading(showMask: true))
                {
                    await GetData();
                }

                // Clears the busy flag that the callers set, once GetData has returned.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                string displayMessage = StringResources.ApiErrorMessage;
                await _dialogService.AlertAsync(displayMessage, StringResources.ApiErrorTitle, "OK");
            }
        }

        /// <summary>
        /// Rebuilds the plotted points for _currentChannel and _graphTimeFrame and returns a list
        /// copy of them, or null after an alert on failure. The collection is set to null and then
        /// to a new instance, so bindings get a change notice for a fresh collection rather than a
        /// cleared one.
        /// </summary>
        public async Task<List<GraphDataModel>> GetData()
        {
            ShowNoDataView = false;
            SfDataPoints = null;
            SfDataPoints = new ObservableCollection<GraphDataModel>();

            try
            {
                // Falls back to a channel named sensor1 when none is current. The First lookups
                // below then need a setting with exactly that name.
                if (_currentChannel == null)
                {
                    _currentChannel = new ChannelStateViewModel { Name = "sensor1" };
                }

                // Raw setting limits are published first; SetMinAndMaxAlarmValues later replaces
                // them with unit-converted values. A channel with no matching setting makes First
                // throw, and the general catch turns that into an alert.
                MinAlarm = _settingsList.First(x => x.ChannelName == _currentChannel.Name).Min;
                MaxAlarm = _settingsList.First(x => x.ChannelName == _currentChannel.Name).Max;

                // For example, a DataType of Temperature with UnitLabel °C gives "Temperature
                // [°C]".
                YAxisTitle = _currentChannel.DataType + " [" + _currentChannel.UnitLabel + "]";
                List<DeviceDataVm> datapoints = new List<DeviceDataVm>();

                // Only the three listed frames fetch. Any other value leaves the list empty, which
                // shows the no-data view.
                switch (_graphTimeFrame)
                {
                    case GraphTimeFrame.OneDay:
                        datapoints = await _dataService.GetDeviceDay(_device.SerialNumber, _currentChannel.Name).ConfigureAwait(true);
                        break;
                    case GraphTimeFrame.OneMonth:
                        datapoints = await _dataService.GetDeviceMonth(_device.SerialNumber, _currentChannel.Name).ConfigureAwait(true);
                        break;
                    case GraphTimeFrame.OneYear:
                        datapoints = await _dataService.GetDeviceYear(_device.SerialNumber, _currentChannel.Name).ConfigureAwait(true);
                        break;
                }

                ShowNoDataView = !datapoints.Any();

                if (datapoints.Any())
                {
                    foreach (var dataPointVm in datapoints)
                    {
                        // Hour uses the pattern "h: mm tt", which keeps a space after the colon,
                        // so 2:05 PM becomes "2: 05 PM". Message appends the unit label from the
                        // user preference whose DataTypeName matches the channel setting's
                        // DataType, so 21.5 with °C gives "21.5°C". First throws when the user has
                        // no such preference.
                        SfDataPoints.Add(new GraphDataModel
                        {
                            Data = dataPointVm.Data,
                            timestamp = dataPointVm.Timestamp,
                            Hour = dataPointVm.Timestamp.ToString("h: mm tt"),
                            Message = dataPointVm.Data + _authenticationService.LoggedInUser.UserPreferences.First(
                                          arg => arg.DataTypeName == _settingsList.First(x => x.ChannelName == _currentChannel.Name).DataType).UnitLabel
                        });
                    }

                    // Called only when points exist, because the axis range needs a minimum and
                    // maximum taken from the data.
                    SetMinAndMaxAlarmValues();
                }



                return SfDataPoints.ToList();
            }
            catch (ApiException apiEx)
            {
                string errorMessage = StringResources.ApiErrorMessage;
                if (apiEx.HasContent)
                {
                    var errorContent = ApiError.FromContent(apiEx.Content);
                    if (!string.IsNullOrWhiteSpace(errorContent?.ErrorDescription))
                    {
                        errorMessage = errorContent.ErrorDescription;
                    }
                }

                await _dialogService.AlertAsync(errorMessage, StringResources.ApiErrorTitle, "OK").ConfigureAwait(true);
                return null;
            }
            catch (Exception ex)
            {
                await _dialogService.AlertAsync(StringResources.GraphError, StringResources.GraphErrorMessage, "Ok").ConfigureAwait(true);
                return null;
            }
        }

        /// <summary>
        /// Converts the current channel's setting to the selected channel's unit and publishes the
        /// alarm limits and labels. It then sizes the y axis to cover both the data and the alarm
        /// band, with 10% of that span added on each side. For example, data 10 to 20 with alarms 5
        /// to 25 span 5 to 25, giving a buffer of 2 and bounds Floor(3) = 3 and Ceiling(27) = 27.
        /// Any exception ends the method quietly, keeping whatever was set before it.
        /// </summary>
        private void SetMinAndMaxAlarmValues()
        {
            // SelectedChannel stays null until LoadDeviceData builds the channel list.
            if (_currentChannel == null || SelectedChannel == null)
            {
                return;
            }

            try
            {
                var currentSetting = _settingsList.First(x => x.ChannelName == _currentChannel.Name);
                currentSetting.ConvertUnits(SelectedChannel.UnitLabel);
                MinAlarm = currentSetting.Min;
                MaxAlarm = currentSetting.Max;
                // The number goes straight before the unit, so 5 with °C gives "5°C Min".
                MinAlarmWithLabel = $"{currentSetting.Min}{SelectedChannel.UnitLabel} Min";
                MaxAlarmWithLabel = $"{currentSetting.Max}{SelectedChannel.UnitLabel} Max";

                double minData = Math.Min(SfDataPoints.Min(o => o.Data), MinAlarm);
                double maxData = Math.Max(SfDataPoints.Max(o => o.Data), MaxAlarm);
                double buffer = (maxData - minData) * 0.1;
                GraphMinBoundary = Math.Floor(minData - buffer);
                GraphMaxBoundary = Math.Ceiling(maxData + buffer);
                UnitLabel = SelectedChannel.UnitLabel;
            }
            catch (Exception ex)
            {
                return;
            }
        }

        /// <summary>
        /// Steps back one channel, wrapping from the first to the last; with 3 channels, index 0
        /// goes to 2. If SelectedChannel is not in the list, IndexOf gives -1, so -2 also wraps to
        /// the last. An empty list makes ElementAt throw, which the catch below reports.
        /// _currentChannel is updated too, because GetData reads that field.
        /// </summary>
        private async void DoPreviousChannel()
        {
            try
            {
                int channelIndex = Channels.IndexOf(SelectedChannel);
                channelIndex -= 1;

                SelectedChannel = channelIndex >= 0
                    ? Channels.ElementAt(channelIndex)
                    : Channels.ElementAt(Channels.Count() - 1);

                _currentChannel = SelectedChannel;

                // First throws when the channel has no setting. The catch below then tells the
                // error; the new selection stays shown, but the graph is not reloaded.
                var deviceSetting = _settingsList.First(x => x.ChannelName == SelectedChannel.Name);

                SelectedChannel.Alias = string.IsNullOrEmpty(deviceSetting.Alias) ? deviceSetting.ChannelName : deviceSetting.Alias;

                IsBusy = true;
                await LoadGraphData(_graphTimeFrame).ConfigureAwait(true);
            }
            catch (Exception e)
            {
                await _dialogService.AlertAsync(StringResources.GraphErrorMessage, StringResources.GraphError, "OK").ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Steps forward one channel, wrapping from the last to the first. With 3 channels, index 2
        /// goes to 0, and a selection not in the list (IndexOf -1) moves to index 0.
        /// </summary>
        private async void DoNextChannel()
        {
            try
            {
                int channelIndex = Channels.IndexOf(SelectedChannel);
                channelIndex += 1;
                SelectedChannel = channelIndex < Channels.Count()
                    ? Channels.ElementAt(channelIndex)
                    : Channels.ElementAt(0);

                _currentChannel = SelectedChannel;

                var deviceSetting = _settingsList.Where(x => x.ChannelName == SelectedChannel.Name).FirstOrDefault();

                SelectedChannel.Alias = string.IsNullOrEmpty(deviceSetting.Alias) ? deviceSetting.ChannelName : deviceSetting.Alias;

                IsBusy = true;
                await LoadGraphData(_graphTimeFrame).ConfigureAwait(true);
            }
            catch (Exception e)
            {
                await _dialogService.AlertAsync(StringResources.GeneralErrorTitle, StringResources.GeneralErrorMessage, "OK").ConfigureAwait(true);
            }
        }
        #endregion
        /// <summary>
        /// Green for Selected, orange for PartialAlarm, and grey for Unselected or any other value.
        /// </summary>
        public Color GetChannelColor(ChannelStateViewModel ch)
        {
            switch (ch.ChannelSelection)
            {
                case ChannelSelection.Selected:
                    return Helper.AppStyles.FormsGreen;
                case ChannelSelection.PartialAlarm:
                    return Helper.AppStyles.FormsOrange;
                case ChannelSelection.Unselected:
                    return Helper.AppStyles.FormsTextGreyActive;

                default:
                    return Helper.AppStyles.FormsTextGreyActive;
            }
        }
        #region general click handlers

        /// <summary>
        /// Returns early when the day view is already active, so repeated taps don't reload. The
        /// three flags are set before the fetch, so the buttons switch at once. IsBusy is cleared
        /// after LoadGraphData returns, whether it loaded data or showed an alert.
        /// </summary>
        private async void DoOneDay()
        {
            if (OneDaySelected)
            {
                return;
            }
            IsBusy = true;

            OneDaySelected = true;
            OneMonthSelected = false;
            OneYearSelected = false;
            _graphTimeFrame = GraphTimeFrame.OneDay;

            await LoadGraphData(_graphTimeFrame).ConfigureAwait(true);
            IsBusy = false;
        }

        /// <summary>
        /// Same flow as DoOneDay, for the month frame.
        /// </summary>
        public async void DoOneMonth()
        {
            if (OneMonthSelected)
            {
                return;
            }
            IsBusy = true;

            OneDaySelected = false;
            OneMonthSelected = true;
            OneYearSelected = false;
            _graphTimeFrame = GraphTimeFrame.OneMonth;

            await LoadGraphData(_graphTimeFrame).ConfigureAwait(true);
            IsBusy = false;
        }

        /// <summary>
        /// Same flow as DoOneDay, for the year frame.
        /// </summary>
        private async void DoOneYear()
        {
            if (OneYearSelected)
            {
                return;
            }
            IsBusy = true;

            OneDaySelected = false;
            OneMonthSelected = false;
            OneYearSelected = true;
            _graphTimeFrame = GraphTimeFrame.OneYear;

            await LoadGraphData(_graphTimeFrame).ConfigureAwait(true);
            IsBusy = false;
        }

        /// <summary>
        /// Skipped while IsBusy is set, so a refresh that arrives during a load doesn't start
        /// another one.
        /// </summary>
        private async void DoRefresh()
        {
            if (IsBusy)
            {
                return;
            }

            await LoadDeviceData(_device.SerialNumber).ConfigureAwait(true);
        }


        #endregion

        #region explicit interface

        /// <summary>
        /// Forwards to the base class flag, so code holding an IRefreshData reads and sets the same
        /// IsBusy this view model uses.
        /// </summary>
        bool IRefreshData.IsBusy
        {
            get
            {
                return base.IsBusy;
            }

            set
            {
                base.IsBusy = value;
            }
        }

        #endregion
    }
}
