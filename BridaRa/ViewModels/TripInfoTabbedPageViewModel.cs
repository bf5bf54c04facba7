/*
 * Builds the tab set for one trip: graph, history, summary and settings pages, in that order. Each
 * page gets its own view model, built from the same trip and the services passed to the
 * constructor. TripName is copied once from the trip and is not updated here afterwards.
 * ReportCommand opens the report for that same trip.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using BridaRa.Models;
using BridaRa.Services;
using BridaRa.Views;
using Xamarin.Forms;
using Common.Xamarin.Trip;
using Common.Xamarin.Utils;

namespace BridaRa.ViewModels
{
    public class TripInfoTabbedPageViewModel : BaseViewModel
    {
        readonly NavigationService _navigationService;
        readonly IUserDialogs _userDialogs;
        readonly IDataService _dataService;
        readonly TripViewModel _selectedTrip;

        List<ContentPage> _pages;
        public List<ContentPage> Pages
        {
            get => _pages;
            set
            {
                SetProperty(ref _pages, value);
            }
        }

        string _tripName;
        public string TripName
        {
            get => _tripName;
            set
            {
                SetProperty(ref _tripName, value);
            }
        }

        public Command ReportCommand { get; }

        public TripInfoTabbedPageViewModel(IAuthenticationService authenticationService, 
            NavigationService navigationService,IDataService dataService, IUserDialogs userDialogs, TripViewModel trip)
        {
            _selectedTrip = trip;
            TripName = _selectedTrip.Name;
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _dataService = dataService;
            
            // Pages are added to this list directly below, so the Pages setter runs only once,
            // with the empty list.
            Pages = new List<ContentPage>();

            ReportCommand = new Command(DoReport);
            
            // All four view models hold the one trip object, so a change one makes to it, such as
            // the settings page's IsDeleted flag, is seen by the others.
            var tripGraphViewModel = new TripGraphInfoPageViewModel(_selectedTrip, authenticationService, _dataService, _userDialogs);
            var tripHistoryViewModel = new TripHistoryPageViewModel(_selectedTrip, authenticationService, _dataService);
            var tripSummaryViewModel = new TripSummaryPageViewModel(_selectedTrip, authenticationService, _dataService, _userDialogs);
            var tripSettingsViewModel = new TripSettingsPageViewModel(authenticationService, _navigationService, _selectedTrip, _dataService, _userDialogs);

            // Each icon string is handed to its page as the tab icon name.
            var tripGraphInfoPage = new TripGraphInfoPage(tripGraphViewModel){Icon = "ic_graph"};
            var tripHistoryPage = new TripHistoryPage(tripHistoryViewModel){Icon = "ic_history"};
            var tripSummaryPage = new TripSummaryPage(tripSummaryViewModel){ Icon = "ic_summary" };
           
            var tripSettingsPage = new TripSettingsPage(tripSettingsViewModel){Icon = "ic_gear"};
            
            Pages.Add(tripGraphInfoPage);
            Pages.Add(tripHistoryPage);
            Pages.Add(tripSummaryPage);
           
            Pages.Add(tripSettingsPage);
        }

        /// <summary>
        /// Runs as async void, so nothing waits on it and an exception from the navigation is not
        /// caught here.
        /// </summary>
        async void DoReport()
        {
            await _navigationService.GoToTripReportAsync(_selectedTrip);
        }
    }
}
