/*
 * Builds the tabbed device screen: the constructor creates four content pages, each with its own
 * view model sharing the same device and services, and exposes them through Pages. The title shows
 * the device name or falls back to its serial number. A report command opens the reports screen
 * for the same device.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using Common.Xamarin.Device;
using Common.Xamarin.Utils;
using BridaRa.Services;
using BridaRa.Views;
using Xamarin.Forms;

namespace BridaRa.ViewModels
{
    public class DeviceInfoTabbedPageViewModel : BaseViewModel
    {
        private readonly DeviceViewModel _device;
        private readonly NavigationService _navigationService;
        private List<ContentPage> _pages;
        private string _deviceTabbedPageTitle;

        public List<ContentPage> Pages
        {
            get => _pages;
            set => SetProperty(ref _pages, value);
        }

        public string DeviceTabbedPageTitle
        {
            get => _deviceTabbedPageTitle;
            set => SetProperty(ref _deviceTabbedPageTitle, value);
        }

        public Command ReportCommand { get; }

        public DeviceInfoTabbedPageViewModel(
            DeviceViewModel device,
            NavigationService navigationService,
            IUserDialogs userDialogs,
            IDataService dataService,
            IAuthenticationService authenticationService)
        {
            _device = device;
            _navigationService = navigationService;

            ReportCommand = new Command(DoReport);

            // Pages are added to this list in place after it is assigned, so it holds all four
            // pages by the time the constructor returns.
            Pages = new List<ContentPage>();

            // The serial number is used only for a null or exactly empty name; a name of spaces is
            // kept as the title.
            DeviceTabbedPageTitle = _device.Name == null || _device.Name.Equals("") ? _device.SerialNumber :
                _device.Name;

            // The order of the Add calls sets the tab order: graph, history, summary, then
            // settings.
            var graphPage = new DeviceGraphInfoPage(new DeviceGraphInfoPageViewModel(
                authenticationService, _navigationService, device, userDialogs, dataService))
            {
                AutomationId = "Button_GoToDeviceGraph",
                Icon = (FileImageSource)"ic_graph"
            };

            Pages.Add(graphPage);

            var historyPage = new DeviceHistoryPage(new DeviceHistoryPageViewModel(device, navigationService,
                userDialogs, dataService))
            {
                AutomationId = "Button_GoToDeviceHistory",
                Icon = (FileImageSource)"ic_history"
            };
            Pages.Add(historyPage);

            var summaryPage = new DeviceSummaryPage(new DeviceSummaryPageViewModel(device, userDialogs, dataService))
            {
                AutomationId = "Button_GoToDeviceSummary",
                Icon = (FileImageSource)"ic_summary"
            };
            Pages.Add(summaryPage);

            // The settings page receives the dialog service both directly and through its view
            // model.
            var settingsPage = new DeviceSettingsPage(
                new DeviceSettingsPageViewModel(device, authenticationService, _navigationService, userDialogs,
                    dataService), userDialogs)
            {
                AutomationId = "Button_GoToDeviceSettings",
                Icon = (FileImageSource)"ic_gear"
            };
            Pages.Add(settingsPage);
        }

        private async void DoReport()
        {
            // Navigation is awaited inside an async void method, so nothing waits on or observes
            // it from the command.
            await _navigationService.GoToReportsAsync(_device);
        }
    }
}
