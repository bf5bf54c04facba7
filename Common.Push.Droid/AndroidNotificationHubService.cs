/*
 * Adapts an Azure Notification Hub client to the base hub service: the constructor builds the hub
 * and takes the current Firebase token as the handle, and register and unregister forward to that
 * hub.
 */
using Android.App;
using Android.Util;
using Firebase.Iid;
using WindowsAzure.Messaging;

namespace Common.Push.Droid
{
    public class AndroidNotificationHubService : NotificationHubService
    {
        /// <summary>
        /// Static, so constructing another instance replaces the hub that every instance calls.
        /// </summary>
        private static NotificationHub _hub;

        public AndroidNotificationHubService( string notificationHubName, string listenConnectionString )
        {
            _hub = new NotificationHub(notificationHubName, listenConnectionString, Application.Context);
            RegisterHandle = FirebaseInstanceId.Instance.Token;
        }

        protected override void Register(object registerHandle, string[] tags)
        {
            _hub.Register((string)registerHandle, tags);
        }

        protected override void Unregister()
        {
            _hub.Unregister();
        }
    }
}
