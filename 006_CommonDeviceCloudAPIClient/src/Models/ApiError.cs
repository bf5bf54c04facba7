namespace Common.DeviceCloud.APIClient.Models
{
    /// <summary>
    /// The body the cloud sends with an error status; callers read it from Refit's
    /// ApiException.Content.
    /// </summary>
    public class ApiError
    {
        public string ErrorDescription { get; set; }
    }
}
