/*
 * Loads the event history of one trip, adds each event's unit label from the logged-in user's
 * preferences, and publishes the events newest first. OnNavigatedTo runs RefreshCommand, which
 * calls DoRefresh. The trip given to the constructor supplies both the history URL and the device
 * model used to pick the unit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Xamarin.Device.Alarm;
using Common.Xamarin.Device.Channel;
using Common.Xamarin.Trip;
using Common.Xamarin.User.Preferences;
using Common.Xamarin.Utils;
using BridaRa.Helper;
using BridaRa.Services;
using Xamarin.Forms;

namespace BridaRa.ViewModels
{
    public class TripHistoryPageViewModel : BaseViewModel, IRefreshData
    {
        readonly TripViewModel _selectedTrip;
        readonly IAuthenticationService _authenticationService;
        readonly IDataService _dataService;
         
        public TripHistoryPageViewModel(TripViewModel trip, IAuthenticationService authenticationService, IDataService dataService)
        {
            _dataService = dataService;
            _selectedTrip = trip;
            _authenticationService = authenticationService;
            RefreshCommand = new Command(z => DoRefresh());
        }

        bool _hasAlarms;
        public bool HasAlarms { get => _hasAlarms; set => SetProperty(ref _hasAlarms, value); }

        List<DeviceAlarmViewModel> _events;
        public List<DeviceAlarmViewModel> Events
        {
            get => _events;
            set => SetProperty(ref _events, value);
        }

        public Command RefreshCommand { get; }

        private async void DoRefresh()
        {
            try
            {
                // The service result is wrapped only so it can be walked and sorted below, and the
                // same event objects are edited in place.
                ObservableCollection<DeviceAlarmViewModel> events = new ObservableCollection<DeviceAlarmViewModel>(await _dataService.GetTripEventHistory(_selectedTrip.TripUploadEventsUrl));

                foreach (var e in events)
                {
                    // Sensor1 on a model other than 21 takes the temperature unit; every other
                    // channel, and Sensor1 on model 21, takes humidity.
                    var dataTypeName = e.Channel == Sensors.Sensor1 && _selectedTrip.DeviceModelId != 21 ? StringResources.Temperature : StringResources.Humidity;
                    // The label is appended, so AlarmData "12.5" with label L becomes "12.5L". If
                    // no preference has that data type name, First throws and the catch below
                    // leaves Events and HasAlarms at their earlier values.
                    e.AlarmData += _authenticationService.LoggedInUser.UserPreferences.First(arg => arg.DataTypeName == dataTypeName).UnitLabel;
                }

                // Sorted by Timestamp descending, so the latest event comes first.
                Events = new List<DeviceAlarmViewModel>(new List<DeviceAlarmViewModel>(events).OrderByDescending(arg => arg.Timestamp).ToList());
          
                // HasAlarms is false for an empty history.
                HasAlarms = Events.Any();
            }
            catch(Exception)
            {
            }            
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            RefreshCommand.Execute(null);
        }

        bool IRefreshData.IsBusy { get => IsBusy; set => IsBusy = value; }
    }
}
