// Stand-in for Azure Notification Hubs' Android client, WindowsAzure.Messaging (Xamarin.Azure.NotificationHubs.Android):
// the hub's registrations are kept in memory; this device holds at most one registration per hub,
// which Register replaces and Unregister removes.
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace WindowsAzure.Messaging
{
    public class Registration
    {
        internal Registration(string notificationHubPath, string pnsHandle, string[] tags)
        {
            NotificationHubPath = notificationHubPath;
            PNSHandle = pnsHandle;
            Tags = tags;
        }

        public string NotificationHubPath { get; }
        public string PNSHandle { get; }
        public IReadOnlyList<string> Tags { get; }
    }

    public class NotificationHub
    {
        private static readonly List<Registration> AllRegistrations = new List<Registration>();

        private readonly string _notificationHubPath;

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            _notificationHubPath = notificationHubPath;
        }

        /// <summary>The registrations the hubs hold (stand-in: read by the host).</summary>
        public static IReadOnlyList<Registration> Registrations
        {
            get { lock (AllRegistrations) return AllRegistrations.ToArray(); }
        }

        public Registration Register(string pnsHandle, params string[] tags)
        {
            var registration = new Registration(_notificationHubPath, pnsHandle, tags);
            lock (AllRegistrations)
            {
                AllRegistrations.RemoveAll(r => r.NotificationHubPath == _notificationHubPath);
                AllRegistrations.Add(registration);
            }
            return registration;
        }

        public void Unregister()
        {
            lock (AllRegistrations)
                AllRegistrations.RemoveAll(r => r.NotificationHubPath == _notificationHubPath);
        }
    }
}
