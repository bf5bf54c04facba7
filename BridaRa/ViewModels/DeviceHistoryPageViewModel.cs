/*
 * Feeds a lazily loaded list of a device's event history, fetched in pages of 15 through the data
 * service. Showing the page refreshes the list, which calls LoadPage for each page it needs. On
 * page index 1 the device's settings are fetched again, and that list is attached to every alarm
 * on later pages as well. API and other failures are shown as alerts rather than thrown.
 */
using System;
using Common.Xamarin.Device;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DeviceCloud.APIClient.Models;
using Common.Xamarin.Device.Alarm;
using Common.Xamarin.Utils;
using Common.Xamarin.Views.LazyList;
using DeviceCloud.Domain;
using Newtonsoft.Json;
using Refit;
using BridaRa.Services;
using Acr.UserDialogs;

namespace BridaRa.ViewModels
{
    public class DeviceHistoryPageViewModel : BaseViewModel
    {
        private readonly DeviceViewModel _device;
        private readonly NavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;
        private readonly IDataService _dataService;
        private List<DeviceSettingVm> _deviceSettings = new List<DeviceSettingVm>();

        public DeviceHistoryPageViewModel(DeviceViewModel device,
            NavigationService navigationService,
            IUserDialogs userDialogs,
            IDataService dataService)
        {
            _device = device;
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _dataService = dataService;
            // LoadPage is handed over as the page loader, so the list decides when pages are
            // requested and with which size and index.
            LazyCollection = new LazyListCollection( 15, LoadPage);
        }

        public LazyListCollection LazyCollection { get; }

        public Task GoToComments(DeviceAlarmViewModel deviceAlarm)
        {
            return _navigationService.GoToDeviceAlarmCommentsAsync(deviceAlarm);
        }

        public override async void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // Runs on every navigation to the page, so returning to it reloads the history from
            // the start.
            await LazyCollection.RefreshAsync();
        }

        private async Task<IList<object>> LoadPage(int pageSize, int pageIndex)
        {
            try
            {
                // Settings are fetched only for page index 1, and later pages reuse the list
                // stored then.
                if (pageIndex == 1)
                {
                    await LoadDeviceSettingsAsync();
                }
                var alarmVms = await _dataService.GetEventHistory(_device.SerialNumber, pageSize, pageIndex);
                foreach (var alarm in alarmVms)
                    alarm.DeviceSettings = _deviceSettings;
                return alarmVms.Cast<object>().ToList();
            }
            catch (ApiException ae)
            {
                string message = StringResources.ApiErrorMessage;
                // The server's error description replaces the generic message only when the
                // content parses and the description is not blank.
                if (ae.HasContent)
                {
                    var apiError = ApiError.FromContent(ae.Content);
                    if (!string.IsNullOrWhiteSpace(apiError?.ErrorDescription))
                        message = apiError.ErrorDescription;
                }
                await _userDialogs.AlertAsync(message, StringResources.ApiErrorTitle, "Ok");
            }
            catch (Exception)
            {
                await _userDialogs.AlertAsync(StringResources.TryAgain, StringResources.RetrieveDataErrorTitle, "Ok");
            }

            // Any failure is told and ends here, so the lazy list gets an empty page.
            return new List<object>();
        }

        private async Task LoadDeviceSettingsAsync()
        {
            var deviceSettings = await _dataService.GetDeviceSettings(_device.SerialNumber);
            // Null entries and settings with a null or empty channel name are dropped, so a list
            // of three where one has ChannelName "" keeps two.
            _deviceSettings = deviceSettings.Where(x => !String.IsNullOrEmpty(x?.ChannelName)).ToList();
        }
    }
}
