/*
 * Shows the recorded data of one trip channel as a chart: points sorted by time, y-axis limits
 * padded around the values, and a title built from the channel's data type and the user's unit
 * label. OnNavigatedTo runs RefreshCommand. PreviousChannelCommand switches channel and then
 * refreshes. Both paths go through DoRefresh, which uses the shared IsBusy flag to drop calls that
 * arrive while a load is running. IRefreshData exposes that same flag to outside callers.
 */
#nullable enable


namespace BridaRa.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime;
    using Acr.UserDialogs;
    using Common.Xamarin.Device.Channel.Specification;
    using Common.Xamarin.Device.Model;
    using Common.Xamarin.Trip;
    using Common.Xamarin.Trip.Setting;
    using Common.Xamarin.User.Preferences;
    using Common.Xamarin.UserDialogs;
    using DeviceCloud.Domain;
    using BridaRa.Graphs;
    using BridaRa.Helper;
    using BridaRa.Services;
    using Xamarin.Forms;

    public class TripGraphInfoPageViewModel : Common.Xamarin.Utils.BaseViewModel, IRefreshData
    {
        /// <summary>
        /// The trip being shown. Its Settings list supplies the channels, and each load replaces
        /// its TripUploadData.
        /// </summary>
        private TripViewModel SelectedTrip;
        private readonly IAuthenticationService _authenticationService;

        private readonly IDataService _dataService;

        private readonly IUserDialogs _userDialogs;

        #region public properties
        /// <summary>
        /// The channel being charted; it stays null until the first refresh picks the trip's first
        /// setting.
        /// </summary>
        private TripSettingViewModel _selectedTripChannel;

        public TripSettingViewModel SelectedTripChannel
        {
            get => _selectedTripChannel;
            set => SetProperty(ref this._selectedTripChannel, value);
        }

        private double _graphMax;
        public double GraphMax
        {
            get => _graphMax;
            set => SetProperty(ref _graphMax, value);
        }

        private double _graphMin;
        public double GraphMin
        {
            get => _graphMin;
            set => SetProperty(ref _graphMin, value);
        }

        /// <summary>
        /// Chart points, assigned once per refresh after the axis limits are set.
        /// </summary>
        private List<GraphDataModel>? _sfDataPoints;

        public List<GraphDataModel>? SfDataPoints
        {
            get => _sfDataPoints;
            set => SetProperty(ref _sfDataPoints, value);
        }
        
        /// <summary>
        /// The channel data type followed by the unit label in brackets: data type X with label U
        /// gives "X [U]".
        /// </summary>
        private String _yAxisTitle;

        public String YAxisTitle
        {
            get => _yAxisTitle;
            set => SetProperty(ref _yAxisTitle, value);
        }
        #endregion

        #region commands

        public Command RefreshCommand { get; }

        public Command PreviousChannelCommand { get; }

        #endregion

        public TripGraphInfoPageViewModel(TripViewModel trip, IAuthenticationService authenticationService, IDataService dataService, IUserDialogs userDialogs)
        {
            this.SelectedTrip = trip;
            this._authenticationService = authenticationService;
            this._dataService = dataService;
            this._userDialogs = userDialogs;
            this.RefreshCommand = new Command(this.DoRefresh);
            this.PreviousChannelCommand = new Command(this.DoPreviousChannel);
        }

        private async void DoRefresh()
        {
            // A refresh that arrives while another is loading returns at once; IsBusy is set
            // before any await, so overlapping calls see it.
            if (this.IsBusy) return;
            this.IsBusy = true;
            // The first refresh defaults to Settings[0], so the trip needs at least one setting.
            if (this.SelectedTripChannel == null)
            {
                this.SelectedTripChannel = SelectedTrip.Settings[0];
            }
            await _userDialogs.HandleRequestsAsync(RequestLoadingIndicator.Show, async () =>
            {   
                // Fetches the channel's readings and also stores them on the trip.
                var deviceDataList = await this._dataService.GetTripCurveData(SelectedTrip.Id, SelectedTripChannel.ChannelName);
                SelectedTrip!.TripUploadData = new ObservableCollection<DeviceDataVm>(deviceDataList);
                // The unit label comes from the logged-in user's preference whose data type
                // matches the channel. First needs such a preference to exist, just as the
                // device-model and channel-specification lookups below need their matches.
                var unitLabel = this._authenticationService.LoggedInUser!.UserPreferences!.First(x => x.DataTypeName == SelectedTripChannel.DataType).UnitLabel;
                
                ChannelSpecificationViewModel channelSpecificationViewModel = this._dataService.DeviceModels.First(deviceModel => deviceModel.Id == SelectedTrip.DeviceModelId).ChannelSpecifications.First(x => x.ChannelName == SelectedTripChannel.ChannelName);
                YAxisTitle = channelSpecificationViewModel.DataType + " [" + unitLabel + "]";
                
                // Points are ordered by timestamp. Hour holds the timestamp in the "M" month-day
                // format, and Message holds the value text followed directly by the unit label.
                var sfDataPoints = deviceDataList.OrderBy(arg => arg.Timestamp).Select(deviceData =>
                {
                    GraphDataModel model = new()
                    {
                        Data = deviceData.Data, timestamp = deviceData.Timestamp, Hour = deviceData.Timestamp.ToString("M"),
                        Message = deviceData.Data + unitLabel
                    };

                    return model;
                }).ToList(); 
                
                
                if (sfDataPoints.Any())
                {
                    double min = sfDataPoints.Min(o => o.Data);
                    double max = sfDataPoints.Max(o => o.Data);
                    // Pads the axis by 10% of the data span on each side, then rounds outward to
                    // whole numbers. For example, with min 20.3 and max 24.8 the span is 4.5,
                    // giving 0.45 padding and an axis from 19 to 26. If all values are equal the
                    // padding is 0, and the axis floors and ceils that value, at least one unit
                    // high, so a whole-number reading of 20 gives an axis from 20 to 21.
                    double range = (max - min) * 0.1;
                    GraphMin = Math.Floor(min - range);
                    GraphMax = Math.Max(Math.Ceiling(max + range), GraphMin + 1);
                }
                else
                {
                    // With no readings the axis falls back to the range 0 to 1.
                    GraphMin = 0;
                    GraphMax = 1;
                }
                SfDataPoints = sfDataPoints;
            });
            // Cleared only after the loading wrapper returns, so channel switches stay blocked for
            // the whole load.
            this.IsBusy = false;
        }

        /// <summary>
        /// Switches between the first two channels: from Sensor1 it moves to Settings[1], and from
        /// any other channel to Settings[0]. The guard skips the switch when the trip has only one
        /// setting, or while a channel is still loading (its refresh would be skipped).
        /// </summary>
        private void DoPreviousChannel()
        {
            if (this.IsBusy || (SelectedTripChannel.ChannelName == Sensors.Sensor1 ? 1 : 0) >= this.SelectedTrip.Settings.Count) return;
            this.SelectedTripChannel = SelectedTripChannel.ChannelName == Sensors.Sensor1
                ? this.SelectedTrip.Settings[1]
                : this.SelectedTrip.Settings[0];
            this.DoRefresh();
        }

        #region Lifecycle

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // The current channel reloads through the command each time the page appears.
            this.RefreshCommand.Execute(null);
        }

        #endregion

        /// <summary>
        /// Maps the interface's IsBusy onto the base flag, so an outside refresh and DoRefresh
        /// guard each other.
        /// </summary>
        bool IRefreshData.IsBusy
        {
            get => this.IsBusy;
            set => this.IsBusy = value;
        }
    }
}

#nullable restore
