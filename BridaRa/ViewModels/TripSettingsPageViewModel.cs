/*
 * Shows a trip's name, serial number and logging interval, and lets the user delete the trip.
 * OnNavigatedTo runs RefreshCommand, which copies the three values from the trip into bindable
 * properties unless a deletion is in progress. Deletion asks for confirmation, marks the trip
 * deleted, calls the data service and then goes to the trips list. IsBusy, shared through
 * IRefreshData, keeps a refresh from running during a delete.
 */
using System;
using BridaRa.Models;
using BridaRa.Services;
using Xamarin.Forms;
using Common.Xamarin.Trip;
using Common.Xamarin.Utils;
using Refit;
using Acr.UserDialogs;

namespace BridaRa.ViewModels
{
    public class TripSettingsPageViewModel : BaseViewModel, IRefreshData
    {
        readonly IAuthenticationService _authenticationService;
        readonly NavigationService _navigationService;
        readonly IDataService _dataService;
        readonly IUserDialogs _dialogService;

        /// <summary>
        /// This is the same trip object the other tabs hold, so its IsDeleted flag is visible to
        /// them.
        /// </summary>
        public TripViewModel SelectedTrip { get; }
        string _tripName;
        string _serialNumber;
        string _loggingInterval;

        public Command RefreshCommand { get; }
        public Command DeleteTripCommand { get; }

        public TripSettingsPageViewModel(IAuthenticationService authenticationService,
                                         NavigationService navigationService,
                                         TripViewModel trip,
                                         IDataService dataService,
                                         IUserDialogs userDialogs)
        {
            _authenticationService = authenticationService;
            _navigationService = navigationService;
            SelectedTrip = trip;
            _dataService = dataService;
            _dialogService = userDialogs;
            RefreshCommand = new Command(DoRefresh);
            DeleteTripCommand = new Command(DoDeletion);
        }

        public string TripName
        {
            get => _tripName;
            set => SetProperty(ref _tripName, value);
        }

        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }

        public string LoggingInterval
        {
            // The interval is stored as plain text and the unit is added on read: a stored "15"
            // reads as "15 Minutes", and an unset value reads as " Minutes".
            get => _loggingInterval + " Minutes";
            set => SetProperty(ref _loggingInterval, value);
        }

        public override void OnNavigatedTo() 
        {
            base.OnNavigatedTo();
            RefreshCommand.Execute(null); 
        }

        void DoRefresh()
        {
            if (IsBusy)
                return;
            
            TripName = SelectedTrip.Name;
            SerialNumber = SelectedTrip.SerialNumber;
            // The value is converted with ToString so the getter above can add the unit.
            LoggingInterval = SelectedTrip.LoggingInterval.ToString();

        }

        async void DoDeletion()
        {
            try
            {
                // If the user declines, the dialog returns false and nothing changes. Exceptions
                // from the dialog itself go to the outer handlers.
                if (await _dialogService.ConfirmAsync("The entire trip will be deleted", "Warning!"))
                {
                    try
                    {
                        IsBusy = true;
                        // The flag is set before the call and cleared again if the server refuses.
                        SelectedTrip.IsDeleted = true;
                        // Exceptions other than ApiException go to the outer general handler and
                        // leave IsDeleted true; only the API case below restores it.
                        await _dataService.DeleteTrip(SelectedTrip);
                        
                        // Navigation happens only after the delete call completes without
                        // throwing.
                        _navigationService.GoToTrips();
                        IsBusy = false;
                    }
                    catch (ApiException ex)
                    {
                        // This undoes the flag set before the call, so the trip shows as not
                        // deleted again.
                        SelectedTrip.IsDeleted = false;
                        await _dialogService.AlertAsync(ex.Message, "Error", "OK");
                    }
                    finally
                    {
                        // Cleared on failure too, or later refreshes would be skipped.
                        IsBusy = false;
                    }
                }
            }
            catch (ApiException ex)
            {
                // Message first, then title, as in the inner handler.
                await _dialogService.AlertAsync(ex.Message, StringResources.GeneralErrorTitle, "OK");
            }
            catch (Exception ex)
            {
                await _dialogService.AlertAsync(ex.Message, StringResources.GeneralErrorTitle, "OK");
            }
        }

        /// <summary>
        /// The explicit implementation lets callers through IRefreshData read and set the base
        /// IsBusy that DoRefresh checks.
        /// </summary>
        bool IRefreshData.IsBusy { get => IsBusy; set => IsBusy = value; }
    }
}
