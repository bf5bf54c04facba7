/*
 * Turns each incoming Firebase data message into a tappable system notification. Subclasses supply
 * the activity to open, the ticker, the title and the icon. OnMessageReceived takes the "message"
 * entry as the body, and CreateNotification copies every data entry into the launch intent's
 * extras. A counter kept in shared preferences gives each notification its own id and request
 * code, so new notifications do not replace earlier ones.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Support.V4.App;
using Android.Util;
using Firebase.Messaging;
using Exception = System.Exception;

namespace Common.Push.Droid
{
    public abstract class BaseAppFirebaseMessagingService : FirebaseMessagingService
    {
        /// <summary>
        /// Key for the last used notification number, kept in a preferences file named after the
        /// main activity type.
        /// </summary>
        private const string LastNotificationIdPreferenceKey = "commonPushDroidNotificationNumber";

        protected abstract Type MainActivityType { get; }

        protected abstract string Ticker { get; }
        protected abstract string Title { get; }
        protected abstract int SmallIconResourceId { get; }

        public override void OnMessageReceived( RemoteMessage message )
        {
            // A data message must carry a "message" entry; when it is missing, the indexer throws
            // before the try below.
            var messageBody = message.Data["message"];

            CreateNotification( Ticker, Title, messageBody, message.Data );
        }

        private void CreateNotification( string ticker, string title, string desc, IDictionary<string, string> intentData )
        {
            try
            {
                var preferences = GetSharedPreferences(MainActivityType.Name, FileCreationMode.Private);
                var notificationNumber = preferences.GetInt( LastNotificationIdPreferenceKey, 0 );
                
                // Wraps at int.MaxValue back to 1 instead of overflowing. A stored 41 gives 42, a
                // stored 2147483647 gives 1, and a first run reads the default 0 and uses 1.
                if (notificationNumber == int.MaxValue)
                {
                    notificationNumber = 1;
                }
                else
                {
                    notificationNumber++;
                }
                
                // Commit writes synchronously, so the next message reads the updated number.
                preferences.Edit().PutInt(LastNotificationIdPreferenceKey, notificationNumber).Commit();
                
                var launchIntent = new Intent(this, MainActivityType ); // activity to launch
                launchIntent.AddFlags(ActivityFlags.ClearTop);

                foreach (var key in intentData.Keys)
                {
                    launchIntent.PutExtra(key, intentData[key]);
                }
                
                // Pending intents that differ only in extras count as the same, so the
                // per-notification request code keeps each one's data separate; OneShot allows it
                // to fire once.
                var resultIntent = PendingIntent.GetActivity(this, notificationNumber, launchIntent, PendingIntentFlags.OneShot);
                var notificationBuilder = new NotificationCompat.Builder( this, AndroidPushService.NotificationChannelId )
                    .SetSmallIcon( SmallIconResourceId )
                    .SetVisibility( (int)NotificationVisibility.Public )
                    .SetCategory( Notification.CategoryAlarm ) // to appear on lock screen
                    .SetTicker(ticker)
                    .SetContentTitle(title)
                    .SetContentText(desc)
                    .SetDefaults( ( int ) ( NotificationDefaults.Lights | NotificationDefaults.Sound |
                        NotificationDefaults.Vibrate ) )
                    .SetSound( RingtoneManager.GetDefaultUri( RingtoneType.Alarm ) ) // set sound
                    .SetAutoCancel( true )
                    .SetContentIntent( resultIntent )
                    .SetStyle( new NotificationCompat.BigTextStyle().BigText( desc ) ); // for multine content text

                var notificationManager = NotificationManagerCompat.From(this);
                notificationManager.Notify( notificationNumber, notificationBuilder.Build() );
            }
            catch( System.Exception ex )
            {
                // Failures are logged and the notification is dropped, not rethrown.
                Log.Error(nameof(BaseAppFirebaseMessagingService), ex.ToString());
            }
        }
    }
}
