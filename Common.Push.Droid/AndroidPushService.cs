/*
 * Sets up Android push support for a Forms activity. The base push service gets an Android
 * notification hub service, then the constructor checks Google Play Services and creates the
 * channel that incoming notifications are posted to. The host activity should call OnResume so the
 * Play Services check runs again each time it resumes.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Common.Push.Droid
{
    public class AndroidPushService : PushService
    {
        /// <summary>
        /// Shared with the messaging service's notification builder, so notifications land in the
        /// channel created below.
        /// </summary>
        internal const string NotificationChannelId = "my_notification_channel";

        private readonly FormsAppCompatActivity _activity;
        public AndroidPushService( FormsAppCompatActivity activity, string notificationHubName, string listenConnection ) : base( new AndroidNotificationHubService( notificationHubName, listenConnection ) )
        {
            _activity = activity;
            
            TryDisplayDialogIfPlayServicesUnavailable();
            CreatePushNotificationChannel();
        }

        public void OnResume()
        {
            TryDisplayDialogIfPlayServicesUnavailable();
        }

        private void TryDisplayDialogIfPlayServicesUnavailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(_activity);

            // A dialog appears only for errors the user can fix; any other failure is left silent
            // here.
            if (resultCode != ConnectionResult.Success && GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
            {
                var builder = new AlertDialog.Builder( _activity );
                builder.SetMessage( GoogleApiAvailability.Instance.GetErrorString( resultCode ) );
                builder.SetTitle( "Error" );
                builder.Create().Show();
            }
        }

        private void CreatePushNotificationChannel()
        {
            // Notification channels exist only from API 26 (Oreo); older versions need none.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            var channel = new NotificationChannel(NotificationChannelId, "All Notifications", NotificationImportance.Default)
            {
                Description = "All push messages appear in this channel"
            };

            var notificationManager = (NotificationManager)_activity.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
