/*
 * Wraps an IDataAPI client so the app's screens can work with view models for devices, device
 * data, settings, alarms, trips, locations and reports. Most methods read the current access token
 * from the authentication service at call time, pass it to the matching API call, and convert the
 * result with ToViewModel, or convert the argument with ToNetModel before sending. Every method
 * that reads the token needs it to be non-null, so after Logout those calls throw until a new
 * token is set. DeviceModels stays null until UpdateDeviceModelsAsync has completed. Two trip
 * methods skip the API client and use HttpClient directly: one fetches event history from a
 * caller-given address, and one posts a multipart form it builds itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Common.DeviceCloud.APIClient;
using Common.DeviceCloud.APIClient.Models;
using Common.Xamarin.Device;
using Common.Xamarin.Device.Alarm;
using Common.Xamarin.Device.Model;
using Common.Xamarin.Device.Predecessor;
using Common.Xamarin.Device.Summary;
using Common.Xamarin.Extensions;
using Common.Xamarin.Report;
using Common.Xamarin.Trip;
using Common.Xamarin.Trip.Summary;
using Common.Xamarin.User;
using Common.Xamarin.User.Location;
using DeviceCloud.Domain;
using Newtonsoft.Json;

namespace BridaRa.Services
{
    public class DataService : IDataService
    {
        private readonly IDataAPI _api;

        /// <summary>
        /// Shared with the login flow; the token is read anew on every call rather than cached, so
        /// a token replaced elsewhere is picked up by the next request.
        /// </summary>
        private readonly IAuthenticationService _authSvc;

        /// <summary>
        /// Null until UpdateDeviceModelsAsync completes; each refresh replaces the whole list
        /// rather than merging into it.
        /// </summary>
        public List<DeviceModelViewModel> DeviceModels { get; private set; }

        public DataService(IDataAPI api, IAuthenticationService authService)
        {
            _api = api;
            _authSvc = authService;
        }

        public async Task UpdateDeviceModelsAsync()
        {
            var deviceModels = await _api.GetDeviceModelCatalog(_authSvc.Token.AccessToken);
            // If the API call throws, the assignment is never reached and the previous list stays
            // in place.
            DeviceModels = deviceModels.Select(deviceModel => deviceModel.ToViewModel()).ToList();
        }

        #region Device API
        //GET Devices
        public async Task<ObservableCollection<DeviceViewModel>> GetDevices(int pageSize, int pageIndex,
            bool isActive)
        {
            var devices = await _api.GetDevices(pageSize, pageIndex, isActive, _authSvc.Token.AccessToken);
            // Returns an ObservableCollection, whereas GetDevicesInUserLocations returns a plain
            // List of the same view models.
            return devices.Select(device => device.ToViewModel()).ToObservableCollection();
        }

        public async Task<List<DeviceViewModel>> GetDevicesInUserLocations(int pageSize, int pageIndex, bool isActive)
        {
            var devices = await _api.GetDevicesInUserLocations(pageSize, pageIndex, isActive, _authSvc.Token.AccessToken);
            return devices.Select(device => device.ToViewModel()).ToList();
        }
        //GET Devices for Location
        public async Task<ObservableCollection<DeviceViewModel>> GetDevicesForLocationPaginated(int locId, int pagesize, int index)
        {  
            var devices = await _api.GetDevicesForLocationPaginated(locId, pagesize, index, _authSvc.Token.AccessToken);
            return devices.Select(device => device.ToViewModel()).ToObservableCollection();
        }

        //GET Devices for specified Locations.
        public async Task<ObservableCollection<DeviceViewModel>> GetDevicesForALocation()
        {            
            var devices = await _api.GetDevicesForALocation(_authSvc.Token.AccessToken);
            return devices.Select(device => device.ToViewModel()).ToObservableCollection();
        }

        //GET Device by SerialNumber
         public async Task<DeviceViewModel> GetDevice(string serialNumber)
        {
            var device = await _api.GetDevice(_authSvc.Token.AccessToken, serialNumber);
            return device.ToViewModel(); 
        }

        //POST Verifiy Serial Number and Key
        public Task<VerifyDeviceVm> VerifyDeviceSerialNumberAndKeyAsync(DeviceViewModel device)
        {
            // Not async: the API task is returned as is, so any failure surfaces only when the
            // caller awaits it. Only the serial number and key from the device are sent.
            return  _api.VerifyDeviceSerialNumberAndKey(new AddDeviceWizardViewModel
            {
                SerialNumber = device.SerialNumber,
                DeviceKey =  device.DeviceKey
            }, _authSvc.Token.AccessToken);      
        }
        
        //POST Device
        public Task CreateDeviceAsync(DeviceViewModel device)
        {
            // The view model is converted to the network model first, so a conversion error throws
            // before any request is made.
            var netDevice = device.ToNetModel();
            return _api.CreateDevice(netDevice, _authSvc.Token.AccessToken);
        }

        //PUT Device (Edit)
        public Task EditDevice(DeviceViewModel device)
        {
            return _api.EditDevice(_authSvc.Token.AccessToken, device.ToNetModel());
        }

        //DELETE Device
        public Task DeleteDevice(string serialNumber)
        {
            return _api.DeleteDevice(_authSvc.Token.AccessToken, serialNumber);
        }
        #endregion

        #region Device Data Endpoints
        //GET Device Summary
        public async Task<List<DeviceSummaryViewModel>> GetLatestDeviceData()
        {
            // The returned network models are trimmed in place before conversion, so each view
            // model carries the trimmed serial number.
            var devices = await _api.GetAllLatestDeviceData(_authSvc.Token.AccessToken);
            foreach (var item in devices)
            {
                // TrimEnd removes trailing spaces only, so leading spaces are kept; a null serial
                // number would throw NullReferenceException.
                item.SerialNumber = item.SerialNumber.TrimEnd(' ');
            }
            return devices.Select(summary => summary.ToViewModel()).ToList();
        }

        //GET Device Summary for Device
        public async Task<DeviceSummaryViewModel> GetLatestDeviceData(string serialnumber)
        {
            // Any exception here, including a null token, a failed request or a null serial
            // number, is turned into a null result, so callers must check for null instead of
            // catching.
            try
            {
                var device= await _api.GetLatestDeviceData(serialnumber, _authSvc.Token.AccessToken);
                // Trim removes whitespace at both ends, unlike the TrimEnd(' ') used by the list
                // overload.
                device.SerialNumber = device.SerialNumber.Trim();
                return device.ToViewModel();

            }
            catch (Exception)
            {
                return null;
            }
        }
        //PUT Reactivate Device
        public async Task ReactivateDeviceAsync (DeviceViewModel device)
        {
            // IsActive is set only after the API call returns without throwing; on failure the
            // view model keeps its old state.
            await _api.ReactivateDevice(device.SerialNumber, _authSvc.Token.AccessToken);
            device.IsActive = true;
        }


        #endregion

        
        #region device Settings 
        //GET Device Settings for all Devices
        public async Task<List<DeviceSettingVm>> GetAllDeviceSettings()
        {
            // Returns the network models themselves rather than view models, after trimming their
            // serial numbers in place.
            var settings = await _api.GetDeviceSettings(_authSvc.Token.AccessToken);
            foreach (var item in settings)
            {
                item.SerialNumber = item.SerialNumber.TrimEnd(' ');
            }
            return settings;
        }

        //GET Device Settings for specific Devices
        public async Task<List<DeviceSettingVm>> GetDeviceSettings(string serialnumber)
        {
            // Fetches every device's settings and filters on the client. Only the stored value is
            // trimmed and the comparison is exact: stored "AB12  " matches argument "AB12", but
            // argument "AB12 " matches nothing. No match gives an empty list.
            return (await _api.GetDeviceSettings(_authSvc.Token.AccessToken)).Where(x => x.SerialNumber.Trim() == serialnumber).ToList();
        }


        //GET Device Settings by SerialNumber
        public Task<List<DeviceSettingVm>> GetDeviceSettingsBySerialNumber(string serialNumber)
        {
            // Unlike GetDeviceSettings, the lookup is left to the server and no trimming is
            // applied to either side.
            return _api.GetDeviceSettingsBySerialNumber(serialNumber, _authSvc.Token.AccessToken);
        }
        #endregion
        #region Device History and alarm filter

        //GET event history for a device
        public async Task<ObservableCollection<DeviceAlarmViewModel>> GetEventHistory(string serialNumber, int pagesize, int index)
        {
            // Page size and index are passed straight through, so paging rules are those of the
            // API.
            var deviceAlarms = await _api.GetEventHistory(serialNumber, pagesize, index, _authSvc.Token.AccessToken);
            return deviceAlarms.Select(deviceAlarm => deviceAlarm.ToViewModel()).ToObservableCollection();
        }

        //GET DEVICE HISTORY FOR A DEVICE
        public Task<List<DeviceDataVm>> GetHistoryDeviceData(string serialNumber, string channel, int hours)
        {
            // The channel and hour count are passed through unchanged; the result is returned
            // without conversion.
            return _api.GetDeviceDataHistory(serialNumber, channel, hours,_authSvc.Token.AccessToken);
        }

        //GET DEVICE HISTORY DAY FOR A DEVICE
        public Task<List<DeviceDataVm>> GetDeviceDay(string serialnumber, string channel)
        {
            return _api.GetDeviceDay(serialnumber,channel, _authSvc.Token.AccessToken);
        }

        //GET DEVICE HISTORY MONTH FOR A DEVICE
        public Task<List<DeviceDataVm>> GetDeviceMonth(string serialnumber, string channel)
        {
            return _api.GetDeviceMonth(serialnumber, channel, _authSvc.Token.AccessToken);
        }

        //GET DEVICE HISTORY YEAR FOR A DEVICE
        public Task<List<DeviceDataVm>> GetDeviceYear(string serialnumber, string channel)
        {
            return _api.GetDeviceYear(serialnumber, channel, _authSvc.Token.AccessToken);
        }

        //GET 24 HOUR ALARM FOR SPECIFIC CHANNEL
        public async Task<List<DeviceAlarmViewModel>> GetDeviceAlarm24HourFiltered(string serialnumber, string channel)
        {
            // The 24-hour, 30-day and one-year alarm methods share this shape and differ only in
            // the API call, which sets the time window.
            var alarms = await _api.GetDeviceAlarm24HourFiltered(serialnumber, channel, _authSvc.Token.AccessToken);
            return alarms.Select(deviceAlarm => deviceAlarm.ToViewModel()).ToList();
        }

        //GET 30 DAY ALARM FOR SPECIFIC CHANNEL
        public async Task<List<DeviceAlarmViewModel>> GetDeviceAlarm30DayFiltered(string serialnumber, string channel)
        {
            var alarms = await _api.GetDeviceAlarm30DayFiltered(serialnumber, channel, _authSvc.Token.AccessToken);
            return alarms.Select(deviceAlarm => deviceAlarm.ToViewModel()).ToList();
        }

        //GET 1 YEAR ALARM FOR SPECIFIC CHANNEL
        public async Task<List<DeviceAlarmViewModel>> GetDeviceAlarm1YearFiltered(string serialnumber, string channel)
        {
            var alarms = await _api.GetDeviceAlarm1YearFiltered(serialnumber, channel, _authSvc.Token.AccessToken);
            return alarms.Select(deviceAlarm => deviceAlarm.ToViewModel()).ToList();
        }
        #endregion

        #region Device Predecessor
        //GET Predecessor Candidates
        public async Task<List<PredecessorViewModel>> GetPredecessorCandidates(string modelId)
        {
            var predecessors = await _api.GetPredecessorCandidates(modelId, _authSvc.Token.AccessToken);
            return predecessors.Select(predecessor => predecessor.ToViewModel()).ToList();
        }
        #endregion
        #region Trip API
        //GET All Trips
        public async Task<List<TripViewModel>> GetAllTrips()
        {
            var trips = await _api.GetAllTrips(_authSvc.Token.AccessToken);
            // Each trip is converted with the logged-in user's preferences, so LoggedInUser must
            // be set as well as the token.
            return trips.Select(trip => trip.ToViewModel(_authSvc.LoggedInUser.UserPreferences)).ToList();
        }

        //GET All Trips Lite
        public async Task<List<TripViewModel>> GetAllTripsLite()
        {
            var trips = await _api.GetAllTripsLite(_authSvc.Token.AccessToken);
            // Same conversion as GetAllTrips, applied to the lite list the API returns.
            return trips.Select(trip => trip.ToViewModel(_authSvc.LoggedInUser.UserPreferences)).ToList();
        }


        public Task<List<DeviceDataVm>> GetTripCurveData(string id, string sensor)
        {
            return _api.GetTripCurveData(id,sensor, _authSvc.Token.AccessToken);
        }
        /// <summary>
        /// The id argument is used as the entire request address, since this HttpClient has no base
        /// address, and no authorization header is sent.
        /// </summary>
        public  async Task<List<DeviceAlarmViewModel>> GetTripEventHistory(string id)
        {
            try
            {
                // A new HttpClient is created per call and disposed when the block ends.
                using (var client = new HttpClient())
                {
                    var response = await client.GetAsync(id);
                    var content = response.Content.ReadAsStringAsync().Result;
                    // If the body is the JSON literal null, this yields null and the Select below
                    // throws, which the catch turns into a null result.
                    var deviceAlarms = JsonConvert.DeserializeObject<List<DeviceAlarmVm>>(content);
                    return deviceAlarms.Select(deviceAlarm => deviceAlarm.ToViewModel()).ToList();
                }

            }
            catch (Exception)
            {
                // Every failure, including a bad address or a body that is not a JSON list of
                // alarms, returns null rather than throwing.
                return null;
            }

        }
        //POST AddNewTrip
        public async Task AddNewTrip(TripViewModel trip)
        {
            using (var client = new HttpClient())
            {
                // Disables Expect: 100-continue, so the whole body is sent without waiting for an
                // interim reply from the server.
                client.DefaultRequestHeaders.ExpectContinue = false;
                var requestContent = new MultipartFormDataContent();
                // Uses the raw token with the lowercase "bearer" scheme, whereas the API-client
                // methods pass the token's AccessToken value.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", _authSvc.Token.Raw);
                requestContent.Add(new StringContent(trip.Name), "Name");
                requestContent.Add(new StringContent(trip.SerialNumber), "SerialNumber");
                // Boolean ToString yields "True" or "False", which is the text the form field
                // carries.
                requestContent.Add(new StringContent(trip.IsAlarmEnabled.ToString()), "IsAlarmEnabled");
                requestContent.Add(new StringContent(trip.LoggingInterval.ToString()), "LoggingInterval");
                requestContent.Add(new StringContent(trip.DeviceModelId.ToString()), "DeviceModelId");
                // Times go in the invariant culture, whatever the phone's locale.
                requestContent.Add(new StringContent(trip.StartDate.ToString(CultureInfo.InvariantCulture)), "StartTime");
                requestContent.Add(new StringContent(trip.EndDate.ToString(CultureInfo.InvariantCulture)), "EndTime");
                requestContent.Add(new StringContent(trip.AccountId.ToString()), "AccountId");
                requestContent.Add(new StringContent(trip.LocationId.ToString()), "LocationId");
                // The trip settings travel as one JSON text field rather than as separate fields.
                requestContent.Add(new StringContent(JsonConvert.SerializeObject(trip.Settings)), "TripSettings");
                // The upload data goes through JSON, then UTF-8, then Base64, then UTF-8 again;
                // for example, an empty list serializes to "[]", whose bytes 5B 5D encode to
                // "W10=", so the part holds those four ASCII bytes.
                var filetripUploadData =
                  new ByteArrayContent(Encoding.UTF8.GetBytes(
                    Convert.ToBase64String(
                      Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(trip.TripUploadData))
                        )));
                // The header sets the disposition type to TripUploadData with a file name, and the
                // part is added without a form field name, unlike the string fields above.
                filetripUploadData.Headers.ContentDisposition = new ContentDispositionHeaderValue("TripUploadData")
                {
                    FileName = "TripUploadData.txt",
                };

                requestContent.Add(filetripUploadData);
                // Built the same way as the upload data part: JSON, UTF-8, Base64, then UTF-8
                // bytes.
                var filetripUploadEvents =
                    new ByteArrayContent(Encoding.UTF8.GetBytes(
                      Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(trip.TripUploadEvents))
                          )));
                filetripUploadEvents.Headers.ContentDisposition = new ContentDispositionHeaderValue("TripUploadEvents")
                {
                    FileName = "TripUploadEvents.txt",
                };

                requestContent.Add(filetripUploadEvents);
                // The path is appended by plain concatenation, so BaseApiUri must not end with a
                // slash for the address to come out as intended.
                var uri = AppEnvironment.Current.BaseApiUri + "/api/Trips";
                // An HTTP error status throws here, as transport failures do.
                (await client.PostAsync(uri, requestContent)).EnsureSuccessStatusCode();
            }
        }

        //GET Trip Summary
        public async Task<TripSummaryViewModel> GetTripSummary(string tripId)
        {
            var tripSummary = await _api.GetTripSummary(tripId, _authSvc.Token.AccessToken);
            return tripSummary.ToViewModel();
        }

        //DELETE Trip
        public async Task DeleteTrip(TripViewModel trip)
        {
            // The whole trip is converted with ToTripVm and sent, not just its id.
            await _api.DeleteTrip(trip.ToTripVm(), _authSvc.Token.AccessToken);
        }
        #endregion
        #region Location API
        //GET All Location
        public async Task<List<LocationViewModel>> GetAllLocations()
        {
            var locations = await _api.GetAllLocations(_authSvc.Token.AccessToken);
            return locations.Select(location => location.ToViewModel()).ToList();
        }

        //GET Users Specific Location
        public async Task<List<LocationViewModel>> GetUserLocations()
        {
            var locations = await _api.GetUsersLocation(_authSvc.Token.AccessToken);
            return locations.Select(location => location.ToViewModel()).ToList();
        }


        //GET Location by ID
        public async Task<LocationViewModel> GetLocation(long id)
        {
            var location = await _api.GetLocation(id, _authSvc.Token.AccessToken);
            return location.ToViewModel();
        }

        //GET Locations with Device Count
        public async Task<List<LocationViewModel>> GetAllLocationsWithDevices(int pageSize = 0, int pageIndex = 1)
        {
            // The defaults of page size 0 and page index 1 are passed through as is; how the API
            // reads a page size of 0 is decided there.
            var locations = await _api.GetAllLocationsWithDevices(pageSize, pageIndex, _authSvc.Token.AccessToken);
            return locations.Select(location => location.ToViewModel()).ToList();
        }

        //POST Location
        public Task AddNewLocation(LocationViewModel location)
        {
            return _api.AddNewLocation(location.ToNetModel(), _authSvc.Token.AccessToken);
        }

        //PUT Location
        public Task EditLocation(LocationViewModel location)
        {
            return _api.EditLocation(location.ToNetModel(), _authSvc.Token.AccessToken);
        }

        //DELETE Location
        public Task DeleteLocation(long id)
        {
            return _api.DeleteLocation(id, _authSvc.Token.AccessToken);
        }

        //GET Current User's Locations with Transport
        public async Task<List<LocationViewModel>> GetCurrentUserLocationsWithTransport()
        {
            var locations = await _api.GetCurrentUserLocationsWithTransport(_authSvc.Token.AccessToken);
            return locations.Select(location => location.ToViewModel()).ToList();

        }
        #endregion

        /// <summary>
        /// Returns the channel detail network models without conversion.
        /// </summary>
        public Task<List<ChannelDetailVm>> GetDeviceSummary(string serialNumber)
        {
            return _api.GetDeviceSummary(serialNumber,_authSvc.Token.AccessToken);
        }

        #region Auth API
        public void Logout()
        {
            // Only the token is cleared; LoggedInUser is left as it was, and any later method that
            // reads Token throws NullReferenceException until a new token is set.
            _authSvc.Token = null;
        }
        #endregion
        //POST GENERATE REPORT
        public Task GenerateReport(ReportRequestViewModel report)
        {
            // The report request is converted to its network model before sending; nothing is
            // returned to the caller.
            return _api.GenerateReport(report.ToNetModel(), _authSvc.Token.AccessToken);
        }
        //PUT UpdateDeviceAlarm
        public Task UpdateDeviceAlarm(DeviceAlarmViewModel item)
        {
            // The alarm view model is converted and sent as is; the caller's view model is not
            // changed by this call.
            return _api.UpdateDeviceAlarm(item.ToNetModel(),_authSvc.Token.AccessToken);
        }
        
    }
}
