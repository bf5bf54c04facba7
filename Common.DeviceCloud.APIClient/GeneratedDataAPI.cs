using System.Net.Http;
using Common.DeviceCloud.APIClient;

namespace Refit.Implementation
{
    /// <summary>
    /// Refit's source generator writes the IDataAPI client into this class but registers it only
    /// on .NET 5+ (a module initializer), which a netstandard2.0 build leaves out; this builds it directly.
    /// </summary>
    internal static partial class GeneratedCommon_DeviceCloud_APIClient
    {
        internal static IDataAPI CreateDataApi(HttpClient client, RefitSettings settings) =>
            new CommonDeviceCloudAPIClientIDataAPI(client, settings);
    }
}
