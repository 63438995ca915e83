// Stand-in for Android.App: application, activity and service contexts, notifications and manifest attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Service.Notification;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        static Application current;
        public static Context Context => current ??= new Application();
    }

    public class Activity : ContextWrapper
    {
        // AppCompat themes have no framework action bar.
        public ActionBar ActionBar { get; }

        /// <summary>
        /// These do nothing, and nothing checks that overrides call them; Android throws
        /// SuperNotCalledException when an override skips the base call.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnPause() { }
        protected virtual void OnResume() { }
        internal void PerformCreate(Bundle b) => OnCreate(b);
        internal void PerformStart() => OnStart();
        internal void PerformPause() => OnPause();
        internal void PerformResume() => OnResume();
    }

    // The system's side of the activity lifecycle: the host calls these, as Android does.
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.PerformCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.PerformStart();
        public void CallActivityOnPause(Activity activity) => activity.PerformPause();
        public void CallActivityOnResume(Activity activity) => activity.PerformResume();
    }

    public abstract class ActionBar
    {
        public abstract void SetIcon(Drawable icon);
        public abstract void SetDisplayShowTitleEnabled(bool showTitle);
    }

    public class Service : ContextWrapper { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000 }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent) => Intent = intent;
        // The intent that the system holds for it and sends when it fires.
        public Intent Intent { get; }
        /// <summary>
        /// requestCode and flags are ignored; on Android they decide whether an equal PendingIntent
        /// is reused, and apps targeting Android 12 or newer must pass a mutability flag.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text, ChannelId;
        public PendingIntent ContentIntent { get; internal set; }

        public class Builder
        {
            readonly Notification n = new Notification();
            public Builder(Context context) { }
            /// <summary>
            /// The icon is dropped here; Android refuses to post a notification that has no valid
            /// small icon.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            public Builder SetChannelId(string channelId) { n.ChannelId = channelId; return this; }
            public Notification Build() => n;
        }
    }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) => Id = id;
        public string Id { get; }
    }

    public class NotificationManager
    {
        static readonly NotificationManager instance = new NotificationManager();
        readonly Dictionary<int, Notification> shown = new Dictionary<int, Notification>();
        readonly HashSet<string> channels = new HashSet<string>();
        public static NotificationManager FromContext(Context context) => instance;

        public void CreateNotificationChannel(NotificationChannel channel) => channels.Add(channel.Id);

        // The notification shade: a notification replaces the one with its id; each is also logged. As on Android 8 and
        // newer, one without a created channel is dropped.
        public void Notify(int id, Notification notification)
        {
            if (notification.ChannelId == null || !channels.Contains(notification.ChannelId))
            {
                Console.WriteLine($"Notification {id} dropped: no channel {notification.ChannelId}");
                return;
            }
            shown[id] = notification;
            Console.WriteLine($"Notification {id}: {notification.Title}: {notification.Text}");
        }

        /// <summary>
        /// No shown notification is ever removed here, unlike Android, where a dismissed one leaves
        /// the active list.
        /// </summary>
        public StatusBarNotification[] GetActiveNotifications() => shown.Select(p => new StatusBarNotification(p.Key, p.Value)).ToArray();
    }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        internal StatusBarNotification(int id, App.Notification notification) { Id = id; Notification = notification; }
        public int Id { get; }
        public App.Notification Notification { get; }
    }
}
