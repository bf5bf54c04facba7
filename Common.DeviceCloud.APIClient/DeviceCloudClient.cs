/*
 * Caches one client per cloud environment. Each wraps a Refit IDataAPI over an HttpClient pointed
 * at that environment's base address, and request and response bodies go through Newtonsoft.Json.
 * The first call to a factory builds the instance; later calls return the same one and its
 * HttpClient.
 */
using System;
using System.Net.Http;
using Refit;

namespace Common.DeviceCloud.APIClient
{
    /// <summary>
    /// One device-cloud address and the IDataAPI client for it. Each factory builds its client once.
    /// </summary>
    public class DeviceCloudClient
    {
        /// <summary>
        /// Each field stays null until its own factory is first called.
        /// </summary>
        private static DeviceCloudClient _prod, _uat, _dev, _localhost, _androidLocalhost;

        public Uri BaseAddress { get; }

        public IDataAPI Api { get; }

        private DeviceCloudClient(string baseAddress)
        {
            // The Uri constructor throws on a malformed address, so a bad address fails at the
            // first factory call.
            BaseAddress = new Uri(baseAddress);
            // Uses the generated helper because the generator's own registration is not present on
            // this target.
            Api = Refit.Implementation.GeneratedCommon_DeviceCloud_APIClient.CreateDataApi(new HttpClient { BaseAddress = BaseAddress },
                new RefitSettings { ContentSerializer = new NewtonsoftJsonContentSerializer() });
        }

        public static DeviceCloudClient CreateProd() => _prod ?? (_prod = new DeviceCloudClient("https://devicecloud.bridara.example"));

        public static DeviceCloudClient CreateUat() => _uat ?? (_uat = new DeviceCloudClient("https://uat.devicecloud.bridara.example"));

        public static DeviceCloudClient CreateDev() => _dev ?? (_dev = new DeviceCloudClient("https://dev.devicecloud.bridara.example"));

        public static DeviceCloudClient CreateLocalhost() => _localhost ?? (_localhost = new DeviceCloudClient("http://localhost:5000"));

        /// <summary>
        /// The development machine as an Android emulator reaches it.
        /// </summary>
        public static DeviceCloudClient CreateAndroidLocalhost() => _androidLocalhost ?? (_androidLocalhost = new DeviceCloudClient("http://10.0.2.2:5000"));
    }
}
