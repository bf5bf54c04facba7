using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.Xamarin.Device;
using Common.Xamarin.Device.Channel.Specification;
using Common.Xamarin.Device.Predecessor;
using Common.Xamarin.Device.Setting;
using Common.Xamarin.User.Location;
using Newtonsoft.Json;
using DeviceCloud.Domain;
using Common.Xamarin.UserDialogs;
using BridaRa.Services;
using BridaRa.Helper;
using Syncfusion.DataSource.Extensions;
using Xamarin.Forms;
using Common.Xamarin.Utils;
using Common.DeviceCloud.APIClient.Models;
using Common.Xamarin.Device.Model;

namespace BridaRa.ViewModels
{
    /// <summary>
    /// View model for adding a device. It loads locations and all existing devices as soon as it is
    /// built, and verifies the serial number and key while they are typed. From the verified model
    /// it builds per-channel settings, then checks each channel's limits against the model before
    /// creating the device.
    /// </summary>
    public class AddDeviceViewModel : BaseViewModel
    {
        /// <summary>
        /// Combined task for the location and device loads. VerifyAsync awaits it before filtering
        /// devices by model, and a failed verification replaces it with a fresh load.
        /// </summary>
        private Task _fetchInitialDataTask;
        /// <summary>
        /// Active and deactivated devices merged and sorted by name, filled by GetAllDevices.
        /// </summary>
        private ICollection<DeviceViewModel> _allDevices;
        private readonly IDataService _dataService;
        private readonly NavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;
        private bool _isVerified;
        private bool _isVerifying;
        private PredecessorViewModel _predecessor;
        private ICollection<PredecessorViewModel> _predecessorCandidates;
        private ICollection<LocationViewModel> _locations;
        private ICollection<DeviceViewModel> _devicesWithSameModel;
        /// <summary>
        /// Makes a second SaveAsync call return at once while a save is in progress.
        /// </summary>
        private bool _isSaving;

        public AddDeviceViewModel(IDataService dataService, NavigationService navigationService,
            IUserDialogs userDialogs)
        {
            _dataService = dataService;
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            // Device is created by its property initializer before this body runs, so the handler
            // can be attached here. Loading then starts without being awaited; its task is kept
            // for VerifyAsync.
            Device.PropertyChanged += OnDevicePropertyChanged;
            FetchInitialData();
        }

        /// <summary>
        /// A new device starts active with a one-minute logging interval.
        /// </summary>
        public DeviceViewModel Device { get; } = new DeviceViewModel
        {
            IsActive = true,
            LoggingInterval = LoggingInterval.OneMinute,
        };

        public string PredecessorName => Predecessor?.name;

        public bool IsVerified
        {
            get => _isVerified;
            private set => SetProperty(ref _isVerified, value);
        }

        public bool IsVerifying
        {
            get => _isVerifying;
            private set => SetProperty(ref _isVerifying, value);
        }

        public PredecessorViewModel Predecessor
        {
            get => _predecessor;

            private set
            {
                SetProperty(ref _predecessor, value);
                RaisePropertyChanged(nameof(PredecessorName));
                // Keeps the device's predecessor serial number in step with the selection, so
                // setting null clears it.
                Device.PredecessorSerialNumber = value?.serialNumber;
            }
        }

        public ICollection<PredecessorViewModel> PredecessorCandidates
        {
            get => _predecessorCandidates;
            private set => SetProperty(ref _predecessorCandidates, value);
        }

        public ICollection<LocationViewModel> Locations
        {
            get => _locations;
            private set => SetProperty(ref _locations, value);
        }

        public ICollection<DeviceViewModel> DevicesWithSameModel
        {
            get => _devicesWithSameModel;

            set => SetProperty(ref _devicesWithSameModel, value);
        }

        /// <summary>
        /// Exposes the nullable device altitude as an int for binding; a null altitude reads as 0,
        /// and OnDevicePropertyChanged re-raises this property when the device's altitude changes.
        /// </summary>
        public int Altitude
        {
            get => Device.Altitude ?? 0;

            set => Device.Altitude = value;
        }

        private void FetchInitialData()
        {
            // The continuation runs only when the location request completes without fault or
            // cancellation. Otherwise the continuation itself ends cancelled, and so does the
            // combined task.
            var getLocationsTask = _dataService.GetAllLocations().ContinueWith(task =>
            {
                // Drops entries that are null or have an empty name, and turns a null result into
                // an empty list.
                Locations = task.Result?.Where(x => !String.IsNullOrEmpty(x?.Name)).ToList() ??
                            new List<LocationViewModel>();

                // The first remaining location becomes the default for the new device.
                if (Locations.Any())
                {
                    var firstLocation = Locations.First();
                    Device.LocationName = firstLocation.Name;
                    Device.LocationId = firstLocation.Id;
                }
                else
                {
                    // With no usable location the page is popped and an alert shown. This work is
                    // posted to the main thread because the continuation may run on a pool thread.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _navigationService.PopAsync();

                        await _userDialogs.AlertAsync(StringResources.AddDeviceViewModel_NoLocationsMessage,
                            StringResources.GeneralErrorTitle, StringResources.Ok);
                    });
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion);


            _fetchInitialDataTask = Task.WhenAll(
                getLocationsTask,
                GetAllDevices()
            );
        }
        /// <summary>
        /// Editing either the serial number or the key clears verification. A new verification
        /// starts only once both are exactly 9 characters; for example, a 9-character serial with
        /// an 8-character key waits for the ninth key character.
        /// </summary>
        private async void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Device.Altitude))
            {
                RaisePropertyChanged(nameof(Altitude));
            }

            if (e.PropertyName == nameof(Device.SerialNumber) ||
                e.PropertyName == nameof(Device.DeviceKey))
            {
                IsVerified = false;
                if (Device.SerialNumber?.Length == 9 && Device.DeviceKey?.Length == 9)
                {
                    await VerifyAsync();
                }
            }
        }

        private async Task VerifyAsync()
        {
            // A call arriving while a verification is running returns at once.
            if (IsVerifying) return;
            IsVerifying = true;
            IsVerified = false;

            // The previous predecessor and candidates belonged to the old serial number, so they
            // are cleared before the new lookup.
            Predecessor = null;
            PredecessorCandidates = new List<PredecessorViewModel>();

            await _userDialogs.HandleRequestsAsync(RequestLoadingIndicator.Fullscreen, async () =>
            {
                // This request sits outside the try below, so its exceptions do not reach that
                // catch.
                VerifyDeviceVm verification = await _dataService.VerifyDeviceSerialNumberAndKeyAsync(Device);

                try
                {
                    // The verification result carries the model as a JSON string, which is
                    // deserialized and converted to the view model form.
                    var deviceModel = JsonConvert.DeserializeObject<DeviceModelVm>(verification.Model);
                    Device.DeviceModel = deviceModel.ToViewModel();

                    // One setting per channel specification, numbered by position, with limits
                    // taken from the specification. A specification ranging from -40 to 85 gives
                    // Min -40 and Max 85. ValidateDeviceAsync relies on setting i matching
                    // specification i.
                    Device.DeviceSettings = Device.DeviceModel.ChannelSpecifications
                        .Select((channelSpecification, index) => new DeviceSettingViewModel
                        {
                            SerialNumber = Device.SerialNumber,
                            AccountId = Device.AccountId,
                            Channel = index,
                            ChannelName = channelSpecification.ChannelName,
                            DataType = channelSpecification.DataType,
                            Alias = null,
                            Min = channelSpecification.Min,
                            Max = channelSpecification.Max
                        }).ToObservableCollection();

                    // Altitude is reset to 0 only for models that allow configuring it; the change
                    // re-raises Altitude through the property handler.
                    if (Device.CanConfigureAltitude)
                        Device.Altitude = 0;

                    PredecessorCandidates = await _dataService.GetPredecessorCandidates(Device.SerialNumber);

                    // Wait for the initial locations and devices to finish loading
                    await _fetchInitialDataTask;
                    DevicesWithSameModel = _allDevices.Where(device =>
                            device.DeviceModelId == Device.DeviceModelId)
                        .ToList();

                    // Set only after every step above has succeeded.
                    IsVerified = true;
                }
                catch (Exception)
                {
                    // Any failure in deserializing, loading candidates or awaiting the initial
                    // load restarts the initial load before the alert. That gives later
                    // verifications a fresh task to await.
                    FetchInitialData();
                    await _userDialogs.AlertAsync(StringResources.ApiErrorMessage, StringResources.ApiErrorTitle,
                        StringResources.Ok);
                }
            });

            IsVerifying = false;
        }

        public async Task ContinueAsync()
        {
            // Unverified input is wiped from both fields so the user must re-enter it; clearing
            // them also goes through the property handler.
            if (IsVerified == false)
            {
                Device.SerialNumber = null;
                Device.DeviceKey = null;
                await _userDialogs.AlertAsync(StringResources.AddDevice_SerialNumberDeviceKeyNotValidMessage,
                    StringResources.GeneralErrorTitle, StringResources.Ok);
                return;
            }

            if (string.IsNullOrWhiteSpace(Device.Name))
            {
                await _userDialogs.AlertAsync(StringResources.AddDevice_NameNotValidMessage,
                    StringResources.GeneralErrorTitle, StringResources.Ok);
                return;
            }

            // The same view model is passed on, so the next page edits this Device.
            await _navigationService.GoToAddDeviceAdditionalSettingsAsync(this);
        }

        public void DisplayPredecessorPicker()
        {
            // The selection goes through the Predecessor setter, which also updates
            // Device.PredecessorSerialNumber.
            _userDialogs.DevicePredecessorActionSheet(PredecessorCandidates,
                selectedPredecessor => Predecessor = selectedPredecessor);
        }

        public void DisplayCopyFromAnotherDevicePicker()
        {
            // Lists the devices found during verification. Choosing one copies its location,
            // logging interval, altitude, time zone and channel limits onto the new device.
            var actionMenu = new ActionSheetConfig
            {
                Title = "Select a Device"
            };

            foreach (DeviceViewModel device in DevicesWithSameModel)
            {
                actionMenu.Add(device.Name, () =>
                {
                    Device.LocationId = device.LocationId;
                    Device.LocationName = device.LocationName;
                    Device.LoggingInterval = device.LoggingInterval;
                    Device.Altitude = device.Altitude;
                    Device.TimeZone = device.TimeZone;

                    // Copies only as many channels as the shorter list holds: a 3-channel source
                    // onto 2 target settings copies channels 0 and 1, and null source settings
                    // copy none.
                    for (int i = 0; i < device.DeviceSettings?.Count && i < Device.DeviceSettings.Count; i++)
                    {
                        Device.DeviceSettings[i].Min = device.DeviceSettings[i].Min;
                        Device.DeviceSettings[i].Max = device.DeviceSettings[i].Max;
                    }
                });
            }

            actionMenu.SetCancel("Cancel");

            _userDialogs.ActionSheet(actionMenu);
        }

        public void DisplayLocationPicker()
        {
            _userDialogs.DeviceLocationActionSheet(Locations, selectedLocation =>
            {
                Device.LocationName = selectedLocation.Name;
                Device.LocationId = selectedLocation.Id;
            });
        }

        public void DisplayLoggingIntervalPicker()
        {
            _userDialogs.LoggingIntervalActionSheet(selectedInterval => Device.LoggingInterval = selectedInterval);
        }

        public async Task SaveAsync()
        {
            // The flag is reset only after the wrapped work returns.
            if (_isSaving) return;
            _isSaving = true;
            await _userDialogs.HandleRequestsAsync(RequestLoadingIndicator.MicroTransparent, async () =>
            {
                // The device is created only when every channel passes validation; on success the
                // app goes to the device list and shows a confirmation.
                if (await ValidateDeviceAsync())
                {
                    await _dataService.CreateDeviceAsync(Device);
                    _navigationService.GoToDevices();
                    _userDialogs.AlertAsync(StringResources.AddDevice_SuccessMessage,
                        StringResources.AddDevice_SuccessTitle, StringResources.Ok);
                }
            });
            _isSaving = false;
        }

        /// <summary>
        /// Checks each setting against the specification at the same index and stops at the first
        /// failure, showing an alert titled with the channel name. With a specification of 0 to
        /// 100, Min 10 and Max 10 pass the range checks but fail the last one, since Max must be
        /// strictly greater than Min.
        /// </summary>
        private async Task<bool> ValidateDeviceAsync()
        {
            DeviceModelViewModel deviceModel = Device.DeviceModel;

            for (var i = 0; i < Device.DeviceSettings.Count; i++)
            {
                DeviceSettingViewModel deviceSetting = Device.DeviceSettings[i];
                ChannelSpecificationViewModel specification = deviceModel.ChannelSpecifications[i];

                if (deviceSetting.Min < specification.Min)
                {
                    await _userDialogs.AlertAsync($"{StringResources.DeviceModelMin} {specification.Min}",
                        deviceSetting.ChannelName, StringResources.Ok);
                    return false;
                }

                if (deviceSetting.Max > specification.Max)
                {
                    await _userDialogs.AlertAsync($"{StringResources.DeviceModelMax} {specification.Max}",
                        deviceSetting.ChannelName, StringResources.Ok);
                    return false;
                }

                if (deviceSetting.Max <= deviceSetting.Min)
                {
                    await _userDialogs.AlertAsync(StringResources.MinMaxCheck,
                        deviceSetting.ChannelName, StringResources.Ok);
                    return false;
                }
            }

            return true;
        }

        private async Task GetAllDevices()
        {
            // Active and deactivated devices are fetched one after the other, chosen by the last
            // argument, then merged and sorted by name.
            var activeDevices = await _dataService.GetDevices(0, 0, true);
            var deactivatedDevices = await _dataService.GetDevices(0, 0, false);

            _allDevices = activeDevices
                .Concat(deactivatedDevices)
                .OrderBy(deviceItem => deviceItem.Name)
                .ToList();
        }
    }
}
