// Stand-in for Android.OS, Android.Net, Android.Util, Android.Text and Android.Animation, with the main-thread looper.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.GetValueOrDefault(key);
        public ICollection<string> KeySet() => values.Keys;
        public override string ToString() => string.Join(", ", values.Select(kv => kv.Key + "=" + kv.Value));
    }

    public static class Build
    {
        public static string Model => Environment.MachineName;

        // The device runs Android 13, the manifest's target.
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)33;
        }
    }

    public enum BuildVersionCodes { O = 26 }

    // The main thread's message queue: posted actions and timers run when the host pumps it.
    public static class Looper
    {
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<(DateTime due, TimeSpan interval, Func<bool> tick)> timers = new List<(DateTime, TimeSpan, Func<bool>)>();

        public static void Clear() { lock (queue) { queue.Clear(); timers.Clear(); } }

        public static void Post(Action action) { lock (queue) queue.Enqueue(action); }

        public static void PostDelayed(TimeSpan interval, Func<bool> tick) { lock (queue) timers.Add((DateTime.UtcNow + interval, interval, tick)); }

        // Makes the calling thread the main thread: awaits on it continue through the queue.
        public static void Prepare()
        {
            if (!(SynchronizationContext.Current is LooperContext))
                SynchronizationContext.SetSynchronizationContext(new LooperContext());
        }

        // Runs the queued actions and the due timers; returns how many ran.
        public static int RunPending()
        {
            var ran = 0;
            var now = DateTime.UtcNow;
            List<(DateTime due, TimeSpan interval, Func<bool> tick)> due;
            lock (queue)
            {
                due = timers.Where(t => t.due <= now).ToList();
                timers.RemoveAll(t => t.due <= now);
            }
            foreach (var t in due)
            {
                ran++;
                if (t.tick()) PostDelayed(t.interval, t.tick);
            }
            while (true)
            {
                Action a;
                lock (queue) { if (queue.Count == 0) return ran; a = queue.Dequeue(); }
                a();
                ran++;
            }
        }

        sealed class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Looper.Post(() => d(state));
        }
    }
}

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        // Connected while the device is not offline (StandIn.Host.Offline) and any interface of this machine is up
        // (the loopback one carries the test servers).
        public NetworkInfo ActiveNetworkInfo => !StandIn.Host.Offline &&
            NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up) ? new NetworkInfo() : null;
    }

    public class NetworkInfo
    {
        internal NetworkInfo() { }
        public bool IsConnected => true;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            var line = "D/" + tag + ": " + msg;
            Console.WriteLine(line);
            return line.Length;
        }
    }

    // A 1080 x 1920 phone at 3x density (360 x 640 dp).
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;
    }

    public class TypedValue { }

    public interface IAttributeSet { }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 0x1, TextVariationEmailAddress = 0x20, TextFlagNoSuggestions = 0x80000 }
}

namespace Android.Animation
{
    public class StateListAnimator { }
}
