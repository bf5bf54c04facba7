// Stand-in for the Android support library's Android.Support.V4.App types (Xamarin.Android.Support.Compat)
// that Common.Push.Droid uses: NotificationCompat.Builder, BigTextStyle and NotificationManagerCompat.
// The builder keeps what the phone shows of a notification (channel, title, text).
using System;
using Android.App;
using Android.Content;

namespace Android.Support.V4.App
{
    /// <summary>
    /// Builder keeps only channel, title and text; other setters and BigText ignore their
    /// arguments, unlike the library.
    /// </summary>
    public static class NotificationCompat
    {
        public class BigTextStyle
        {
            public BigTextStyle BigText(string cs) => this;
        }

        public class Builder
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) => this;
            public Builder SetVisibility(int visibility) => this;
            public Builder SetCategory(string category) => this;
            public Builder SetTicker(string tickerText) => this;
            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            public Builder SetDefaults(int defaults) => this;
            public Builder SetSound(Uri sound) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetStyle(BigTextStyle style) => this;

            /// <summary>
            /// Each call returns the same Notification; the library builds a new one.
            /// </summary>
            public Notification Build() => _notification;
        }
    }

    public class NotificationManagerCompat
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void Notify(int id, Notification notification)
        {
            NotificationManager.Instance.Notify(id, notification);
        }
    }
}
