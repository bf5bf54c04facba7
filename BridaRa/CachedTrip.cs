using Common.Xamarin.Trip;

namespace BridaRa
{
	/// <summary>
	/// Process-wide static state shared between pages. It is not reset automatically.
	/// </summary>
	public static class CachedTrip
	{
		/// <summary>
		/// The Trip used for Setup Trip ( NOT THE TRIP TO VIEW!!!)
		/// </summary>
		public static TripViewModel Trip { get; set; }

		public static bool CancelUploading { get; set; }
	}
}
