// Stand-in for the FFImageLoading.Views and Firebase (Analytics, Messaging) Android bindings; events go to standard output.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace FFImageLoading.Views
{
    public class ImageViewAsync : Android.Widget.ImageView
    {
        public ImageViewAsync(Context context) : base(context) { }
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
        public static FirebaseAnalytics GetInstance(Context context) => instance;
        public void LogEvent(string name, Bundle parameters) => System.Console.WriteLine($"Analytics event {name}: {parameters}");
        public void SetUserProperty(string name, string value) => System.Console.WriteLine($"Analytics user property {name}={value}");
        public void SetUserId(string id) => System.Console.WriteLine($"Analytics user id {id}");
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage
    {
        readonly Notification notification;
        public string From { get; }
        public IDictionary<string, string> Data { get; } = new Dictionary<string, string>();
        public Notification GetNotification() => notification;

        public class Notification
        {
            public string Title { get; }
            public string Body { get; }
        }
    }
}
