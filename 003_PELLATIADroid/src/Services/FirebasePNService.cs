/*
 * Receives Firebase Cloud Messaging pushes and turns each one into a system notification.
 * OnMessageReceived logs the sender and body, then passes the body, title and data to
 * SendNotification. SendNotification builds an intent that opens MainActivity with the data
 * entries as extras, wraps it in a one-shot pending intent and posts the notification, on the
 * app's channel where the OS requires one.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Firebase.Messaging;

namespace PELLATIA.Droid.Services
{
    [Service(Exported = true, Enabled = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebasePNService : FirebaseMessagingService
    {
        const string TAG = "PELLATIAFirebaseMsgService";
        const string CHANNEL_ID = "PELLATIANotifications";

        // Only defers to the base class. The new token is not stored here.
        public override void OnNewToken(string p0)
        {
            base.OnNewToken(p0);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            Log.Debug(TAG, "From: " + message.From);
            // GetNotification returns null for data-only messages, which then show with their data alone.
            Log.Debug(TAG, "Notification Message Body: " + message.GetNotification()?.Body);
            SendNotification(message.GetNotification()?.Body, message.Data, message.GetNotification()?.Title);
        }

        void SendNotification(string messageBody, IDictionary<string, string> data, string title)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop closes any activities above an existing MainActivity instead of stacking a
            // new one on top.
            intent.AddFlags(ActivityFlags.ClearTop);
            // Every data pair becomes a string extra, so MainActivity can read the payload from
            // its intent.
            foreach (var key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }

            // With OneShot, the pending intent can be used only once. Request code 0 is the same
            // for every message.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);
            var notificationBuilder = new Notification.Builder(this)
                                .SetSmallIcon(Resource.Drawable.robot)
                                .SetContentTitle(title)
                                .SetContentText(messageBody)
                                .SetAutoCancel(true)
                                .SetContentIntent(pendingIntent);

            var notificationManager = NotificationManager.FromContext(this);
            // Android 8 and newer show a notification only on a channel that the app has created.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Creating a channel with an ID that already exists does not add a second channel,
                // so this call can repeat for every message.
                notificationManager.CreateNotificationChannel(new NotificationChannel(CHANNEL_ID, "Notifications", NotificationImportance.Default));
                notificationBuilder.SetChannelId(CHANNEL_ID);
            }
            // Notification id 0 is reused, so each new message replaces the previous notification
            // instead of adding another.
            notificationManager.Notify(0, notificationBuilder.Build());
        }
    }
}
