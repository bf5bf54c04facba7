/*
 * A contract for the app's data operations on devices, their readings and settings, locations,
 * trips, reports and alarm events. Every member except the DeviceModels property and Logout
 * returns a Task, so callers await the result. List results come back either as a List or as an
 * ObservableCollection; the latter suits direct binding to Xamarin.Forms views. Several reads are
 * paged by a page size and a page index.
 */
using Common.Xamarin.Device;
using Common.Xamarin.Device.Alarm;
using Common.Xamarin.Device.Model;
using Common.Xamarin.Device.Predecessor;
using Common.Xamarin.Device.Summary;
using Common.Xamarin.Report;
using Common.Xamarin.Trip;
using Common.Xamarin.Trip.Summary;
using Common.Xamarin.User;
using Common.Xamarin.User.Location;
using DeviceCloud.Domain;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace BridaRa.Services
{
    public interface IDataService
    {
        List<DeviceModelViewModel> DeviceModels { get; }
        /// <summary>
        /// pageSize and pageIndex select one page, and isActive chooses between active and inactive
        /// devices.
        /// </summary>
        Task<ObservableCollection<DeviceViewModel>> GetDevices(int pageSize, int pageIndex, bool isActive);
        Task<List<DeviceViewModel>> GetDevicesInUserLocations(int pageSize, int pageIndex, bool isActive);
        /// <summary>
        /// Takes a location id as an int, unlike GetLocation and DeleteLocation, which take a long.
        /// </summary>
        Task<ObservableCollection<DeviceViewModel>> GetDevicesForLocationPaginated(int locId , int pagesize, int index);
        Task<ObservableCollection<DeviceViewModel>> GetDevicesForALocation();
        Task<DeviceViewModel> GetDevice(string serialNumber);
        Task<Common.DeviceCloud.APIClient.Models.VerifyDeviceVm> VerifyDeviceSerialNumberAndKeyAsync(DeviceViewModel device);
        Task CreateDeviceAsync(DeviceViewModel device);
        Task EditDevice(DeviceViewModel device);
        Task DeleteDevice(string serialNumber);
        /// <summary>
        /// Overloaded: without arguments it returns a list of summaries; with a serial number it
        /// returns one summary.
        /// </summary>
        Task<List<DeviceSummaryViewModel>> GetLatestDeviceData();
        Task<DeviceSummaryViewModel> GetLatestDeviceData(string serialnumber);
        Task<List<DeviceSettingVm>> GetAllDeviceSettings();
        Task<List<DeviceSettingVm>> GetDeviceSettings(string serialnumber);
        Task<List<DeviceSettingVm>> GetDeviceSettingsBySerialNumber(string serialNumber);
        /// <summary>
        /// hours is a plain int; GraphTimeFrame's values of 24, 720 and 8760 are hour counts that
        /// can be cast straight into it.
        /// </summary>
        Task<List<DeviceDataVm>> GetHistoryDeviceData(string serialNumber, string channel, int hours);
        /// <summary>
        /// The day, month and year variants fix the span themselves and take only a serial number
        /// and a channel.
        /// </summary>
        Task<List<DeviceDataVm>> GetDeviceDay(string serialnumber, string channel);
        Task<List<DeviceDataVm>> GetDeviceMonth(string serialnumber, string channel);
        Task<List<DeviceDataVm>> GetDeviceYear(string serialnumber, string channel);
        Task ReactivateDeviceAsync(DeviceViewModel device);
        Task<List<LocationViewModel>> GetAllLocations();
        Task<List<LocationViewModel>> GetUserLocations();
        Task<LocationViewModel> GetLocation(long id);
        /// <summary>
        /// Both parameters have defaults, so a bare call asks for pageSize 0 and pageIndex 1.
        /// </summary>
        Task<List<LocationViewModel>> GetAllLocationsWithDevices(int pageSize = 0, int pageIndex = 1);
        Task AddNewLocation(LocationViewModel location);
        Task EditLocation(LocationViewModel location);
        Task DeleteLocation(long id);
        Task<List<ChannelDetailVm>> GetDeviceSummary(string serialNumber);
        /// <summary>
        /// Synchronous, unlike the other operations, so callers cannot await it.
        /// </summary>
        void Logout();
        Task GenerateReport(ReportRequestViewModel report);
        Task<List<PredecessorViewModel>> GetPredecessorCandidates(string modelId);
        Task<List<TripViewModel>> GetAllTrips();
        Task<List<TripViewModel>> GetAllTripsLite();
        Task<List<DeviceDataVm>> GetTripCurveData(string id, string sensor);
        Task AddNewTrip(TripViewModel trip);
        Task<TripSummaryViewModel> GetTripSummary(string tripId);
        Task DeleteTrip(TripViewModel trip);
        Task<List<LocationViewModel>> GetCurrentUserLocationsWithTransport();
        Task UpdateDeviceModelsAsync();
        Task<ObservableCollection<DeviceAlarmViewModel>> GetEventHistory(string serialNumber, int pagesize, int index);
        Task<List<DeviceAlarmViewModel>> GetTripEventHistory(string id);
        Task UpdateDeviceAlarm(DeviceAlarmViewModel item);
    }
}
