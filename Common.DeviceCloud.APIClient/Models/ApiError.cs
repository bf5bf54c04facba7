using Newtonsoft.Json;

namespace Common.DeviceCloud.APIClient.Models
{
    /// <summary>
    /// The body the cloud sends with an error status; callers read it from Refit's
    /// ApiException.Content.
    /// </summary>
    public class ApiError
    {
        public string ErrorDescription { get; set; }

        /// <summary>
        /// The error body of a failed call, or null when it is empty, "null" or not JSON (a
        /// gateway's error page, say).
        /// </summary>
        public static ApiError FromContent(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject<ApiError>(content ?? "");
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
