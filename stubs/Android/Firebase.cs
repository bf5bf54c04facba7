// Stand-in for Firebase's Firebase.Iid and Firebase.Messaging types (Xamarin.Firebase.Iid / .Messaging)
// that Common.Push.Droid uses: the device token and the two service base classes. The host delivers
// messages and token refreshes by calling the services itself.
using System.Collections.Generic;
using Android.Content;

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        private static int _tokenNumber;

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>This device's registration token.</summary>
        public string Token { get; private set; } = NextToken();

        /// <summary>Stand-in control: the device gets a new token (then the host calls OnTokenRefresh).</summary>
        public string RenewToken()
        {
            return Token = NextToken();
        }

        private static string NextToken()
        {
            return "fcm-token-" + System.Threading.Interlocked.Increment(ref _tokenNumber);
        }
    }

    public abstract class FirebaseInstanceIdService : Context
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }
    }

    public abstract class FirebaseMessagingService : Context
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }
}
