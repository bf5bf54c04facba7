// Stand-in for Google Play services' Android.Gms.Common types (Xamarin.GooglePlayServices.Base) that
// Common.Push.Droid uses: the availability check. The stand-in phone has Play services unless the host
// sets another result.
using Android.Content;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceVersionUpdateRequired = 2;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>What the check answers (stand-in control; ConnectionResult.Success by default).</summary>
        public int Availability { get; set; } = ConnectionResult.Success;

        public int IsGooglePlayServicesAvailable(Context context)
        {
            return Availability;
        }

        /// <summary>An out-of-date Play services is one the user can resolve (by updating).</summary>
        public bool IsUserResolvableError(int errorCode)
        {
            return errorCode == ConnectionResult.ServiceVersionUpdateRequired;
        }

        public string GetErrorString(int errorCode)
        {
            return errorCode == ConnectionResult.ServiceVersionUpdateRequired
                ? "SERVICE_VERSION_UPDATE_REQUIRED" : "UNKNOWN_ERROR_CODE(" + errorCode + ")";
        }
    }
}
