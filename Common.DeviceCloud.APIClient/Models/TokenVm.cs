using Newtonsoft.Json;

namespace Common.DeviceCloud.APIClient.Models
{
    /// <summary>
    /// The answer of the token route.
    /// </summary>
    public class TokenVm
    {
        /// <summary>
        /// The bare token, as DataService's own "bearer" header sends it.
        /// </summary>
        [JsonProperty("access_token")]
        public string Raw { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// The whole Authorization header value the IDataAPI calls send.
        /// </summary>
        [JsonIgnore]
        public string AccessToken => $"{TokenType} {Raw}";
    }
}
