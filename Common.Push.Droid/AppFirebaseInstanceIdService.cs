/*
 * When the Firebase instance token changes, this service passes the new token to the current push
 * service's hub service so the registration follows it. It does nothing while no push service
 * exists.
 */
using Android.App;
using Android.Util;
using Firebase.Iid;

namespace Common.Push.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class AppFirebaseInstanceIdService : FirebaseInstanceIdService
    {
        const string Tag = "AppFirebaseInstanceIdService";

        public override async void OnTokenRefresh()
        {
            if (PushService.Current == null)
            {
                return;
            }

            var token = FirebaseInstanceId.Instance.Token;
            await PushService.Current.NotificationHubService.UpdateToken(token);
            
            Log.Debug(Tag, "Refreshed Firebase token: " + token);
        }
    }
}
