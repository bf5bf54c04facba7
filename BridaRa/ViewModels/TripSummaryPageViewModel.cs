/*
 * Loads one trip's summary from the data service and prepares each channel row for display. Each
 * of the maximum, minimum and kinetic mean gets a colour checked against the trip's limits for
 * that channel, and then gets the user's unit label. Opening the page runs RefreshCommand.
 * DoRefresh uses IsBusy as a guard, so a refresh that starts while another is running is dropped.
 * Both helpers find the channel's trip setting by matching its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Common.Xamarin.Trip;
using Common.Xamarin.Trip.Summary;
using Common.Xamarin.Utils;
using BridaRa.Helper;
using BridaRa.Services;
using Xamarin.Forms;

namespace BridaRa.ViewModels
{
    /// <summary>
    /// Shows one row per trip channel with its maximum, minimum, kinetic mean and time in alarm;
    /// readings outside the channel's trip limits are coloured as DeviceSummaryPageViewModel does.
    /// </summary>
    public class TripSummaryPageViewModel : BaseViewModel, IRefreshData
    {
        private readonly TripViewModel _trip;
        private readonly IAuthenticationService _authenticationService;
        private readonly IDataService _dataService;
        private readonly IUserDialogs _userDialogs;
        private List<TripChannelSummaryViewModel> _channels;

        public TripSummaryPageViewModel(TripViewModel trip, IAuthenticationService authenticationService, IDataService dataService, IUserDialogs userDialogs)
        {
            _trip = trip;
            _authenticationService = authenticationService;
            _dataService = dataService;
            _userDialogs = userDialogs;
            RefreshCommand = new Command(DoRefresh);
        }

        public Command RefreshCommand { get; }

        public List<TripChannelSummaryViewModel> Channels
        {
            get => _channels;
            set => SetProperty(ref _channels, value);
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // The refresh runs every time the page is navigated to, not only the first time.
            RefreshCommand.Execute(null);
        }

        private async void DoRefresh()
        {
            // A second refresh during a running one returns at once instead of queueing.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                using (_userDialogs.Loading())
                {
                    var summary = await _dataService.GetTripSummary(_trip.Id);
                    foreach (var channel in summary.Channels)
                    {
                        // Colours are worked out before units are added because GetColor has to
                        // parse the bare number. For example, "12.5" parses but "12.5°C" does not,
                        // so colouring it afterwards would always give green.
                        channel.MaxReadingColor = GetColor(channel.Max, channel.Name);
                        channel.MinReadingColor = GetColor(channel.Min, channel.Name);
                        channel.KmtReadingColor = GetColor(channel.Kmt, channel.Name);
                        channel.Max = WithUnit(channel.Max, channel.Name);
                        channel.Min = WithUnit(channel.Min, channel.Name);
                        channel.Kmt = WithUnit(channel.Kmt, channel.Name);
                    }
                    Channels = summary.Channels;
                }
            }
            catch (Exception)
            {
                // On any failure Channels keeps its previous rows and only a generic alert is
                // shown.
                await _userDialogs.AlertAsync(StringResources.GeneralErrorMessage, StringResources.GeneralErrorTitle, "OK");
            }
            finally
            {
                // IsBusy is cleared in finally so that a failed load does not leave the guard set
                // and block every later refresh.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Adds the logged-in user's unit label for the channel's data type, found through the trip
        /// setting's DataType and UserPreferences.DataTypeName. Text that does not parse with the
        /// current culture is returned unchanged. Example: "21.3" with label "°C" gives "21.3°C".
        /// If nothing matches, the label is null and the reading comes back as it was.
        /// </summary>
        private string WithUnit(string reading, string channelName)
        {
            var dataType = _trip.Settings.FirstOrDefault(x => x.ChannelName == channelName)?.DataType;
            var unitLabel = _authenticationService.LoggedInUser.UserPreferences?.FirstOrDefault(x => x.DataTypeName == dataType)?.UnitLabel;
            return double.TryParse(reading, out _) ? reading + unitLabel : reading;
        }

        /// <summary>
        /// Green unless the reading parses and lies strictly outside the channel setting's Min to
        /// Max range, so the bounds count as in range. Example: with Min 2 and Max 8, "8" is green
        /// and "8.1" is orange. A missing setting or unparseable text also gives green.
        /// </summary>
        private Color GetColor(string reading, string channelName)
        {
            var result = AppStyles.FormsGreen;
            var setting = _trip.Settings.FirstOrDefault(x => x.ChannelName == channelName);

            if (setting == null || !double.TryParse(reading, out var doubleResult))
            {
                return result;
            }

            if (doubleResult < setting.Min || doubleResult > setting.Max)
            {
                result = AppStyles.FormsOrange;
            }

            return result;
        }
    }
}
