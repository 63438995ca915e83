// Stand-in for the FFImageLoading.Views and Firebase (Analytics, Messaging) Android bindings; events are kept and go to standard output.
using System.Collections.Generic;
using System.Linq;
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

        // The events received, in order, as the Firebase console would list them.
        public static List<(string Name, Bundle Parameters)> Events { get; } = new List<(string, Bundle)>();

        public void LogEvent(string name, Bundle parameters)
        {
            Events.Add((name, parameters));
            System.Console.WriteLine($"Analytics event {name}: {parameters}");
        }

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

        // The message as FCM delivers it: "from", the notification part under "gcm.notification.*", the data in the other keys.
        public RemoteMessage(Bundle bundle)
        {
            From = bundle.GetString("from");
            foreach (var key in bundle.KeySet().Where(k => k != "from" && !k.StartsWith("gcm.") && !k.StartsWith("google.")))
                Data[key] = bundle.GetString(key);
            if (bundle.KeySet().Any(k => k.StartsWith("gcm.notification.")))
                notification = new Notification { Title = bundle.GetString("gcm.notification.title"), Body = bundle.GetString("gcm.notification.body") };
        }

        public string From { get; }
        public IDictionary<string, string> Data { get; } = new Dictionary<string, string>();
        public Notification GetNotification() => notification;

        public class Notification
        {
            public string Title { get; internal set; }
            public string Body { get; internal set; }
        }
    }
}
