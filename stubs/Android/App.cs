// Stand-in for Android's Android.App types (Mono.Android) that Common.Push.Droid uses: the application
// context, the activity, the notification manager with its channels and posted notifications (kept in memory),
// pending intents, alert dialogs (printed to the console) and the [Service]/[IntentFilter] attributes.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        /// <summary>The one application context of the process.</summary>
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
        }
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    public enum NotificationVisibility
    {
        Public = 1
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4
    }

    public enum PendingIntentFlags
    {
        OneShot = 1073741824
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
        }

        public string Id { get; }
        public string Description { get; set; }
    }

    /// <summary>A posted notification: what the phone shows of it.</summary>
    public class Notification
    {
        public const string CategoryAlarm = "alarm";

        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
    }

    /// <summary>The system's notification service: one per process, reached through GetSystemService.</summary>
    public class NotificationManager
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        private readonly object _lock = new object();
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        private readonly List<KeyValuePair<int, Notification>> _posted = new List<KeyValuePair<int, Notification>>();

        /// <summary>The channels created so far (an id that exists already is not added again).</summary>
        public IReadOnlyList<NotificationChannel> NotificationChannels
        {
            get { lock (_lock) return new List<NotificationChannel>(_channels.Values); }
        }

        /// <summary>Every notification posted, in order, with its id.</summary>
        public IReadOnlyList<KeyValuePair<int, Notification>> Posted
        {
            get { lock (_lock) return _posted.ToArray(); }
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_lock)
                if (!_channels.ContainsKey(channel.Id))
                    _channels.Add(channel.Id, channel);
        }

        public void Notify(int id, Notification notification)
        {
            lock (_lock)
                _posted.Add(new KeyValuePair<int, Notification>(id, notification));
        }
    }

    /// <summary>The intent a notification opens; nothing on the stand-in phone taps it.</summary>
    public class PendingIntent
    {
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent();
        }
    }

    /// <summary>An alert dialog: Show prints it to the console.</summary>
    public class AlertDialog
    {
        private readonly string _title;
        private readonly string _message;

        private AlertDialog(string title, string message)
        {
            _title = title;
            _message = message;
        }

        public void Show()
        {
            Console.WriteLine($"[android alert] {_title}: {_message}");
        }

        public class Builder
        {
            private string _title;
            private string _message;

            public Builder(Context context)
            {
            }

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public AlertDialog Create()
            {
                return new AlertDialog(_title, _message);
            }
        }
    }
}
