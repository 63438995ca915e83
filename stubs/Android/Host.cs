// Stand-in for the Android device itself: starts the app's MainLauncher activity, runs its main loop and logs each page shown.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.StandIn
{
    public static class Host
    {
        static readonly Instrumentation system = new Instrumentation();
        static Page mainPage, shown;

        public static Activity Activity { get; private set; }

        // No network (airplane mode): the connectivity service reports no active network. Cleared by Start.
        public static bool Offline { get; set; }

        public static Activity Start(Assembly app)
        {
            Looper.Clear();
            mainPage = shown = null;
            Offline = false;
            Xamarin.Forms.Forms.AlertAnswer = false;
            Firebase.Analytics.FirebaseAnalytics.Events.Clear();
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity = (Activity)System.Activator.CreateInstance(launcher);
            system.CallActivityOnCreate(Activity, null);
            system.CallActivityOnStart(Activity);
            RunPending();
            return Activity;
        }

        // The app goes to the background and returns to the foreground.
        public static void Resume()
        {
            system.CallActivityOnPause(Activity);
            system.CallActivityOnResume(Activity);
            RunPending();
        }

        public static Page ShownPage => shown;

        // Runs the main loop until the condition holds or the time is up; returns the condition.
        public static bool RunUntil(Func<bool> done, double seconds = 20)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                if (RunPending() == 0) Thread.Sleep(10);
            }
            return true;
        }

        public static int RunPending()
        {
            var ran = Looper.RunPending();
            var main = Xamarin.Forms.Application.Current?.MainPage;
            if (main != mainPage)
            {
                mainPage?.SendDisappearing();
                mainPage = main;
                main?.SendAppearing();
            }
            if (main != null) foreach (var page in main.Navigation.ModalStack.Prepend(main)) Render(page);
            var top = Visible(main?.Navigation.ModalStack.LastOrDefault() ?? main);
            if (top != shown)
            {
                shown?.SendDisappearing();
                top?.SendAppearing();
                shown = top;
                if (top != null) Console.WriteLine($"Page shown: {top.GetType().FullName} \"{top.Title}\"");
            }
            return ran;
        }

        // The platform's part: each element on screen whose type has a registered renderer gets one, which then follows it.
        static void Render(Element element)
        {
            if (element is VisualElement v && Platform.GetRenderer(v) == null && Platform.CreateRenderer(v) is IVisualElementRenderer r)
                Platform.SetRenderer(v, r);
            foreach (var child in ((IElementController)element).LogicalChildren) Render(child);
        }

        // A push message arrives: Firebase hands it to the app's service that declares the messaging event.
        public static void Push(Bundle message)
        {
            var service = Activity.GetType().Assembly.GetTypes().First(t => t.GetCustomAttributes<IntentFilterAttribute>()
                .Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
            ((Firebase.Messaging.FirebaseMessagingService)System.Activator.CreateInstance(service)).OnMessageReceived(new Firebase.Messaging.RemoteMessage(message));
        }

        static Page Visible(Page page)
        {
            if (page == null) return null;
            return page switch
            {
                MasterDetailPage md => Visible(md.IsPresented ? md.Master : md.Detail),
                NavigationPage nav => Visible(nav.CurrentPage),
                _ => page
            };
        }

        static T Find<T>(Element element, Func<T, bool> match) where T : Element =>
            element is T found && match(found) ? found : ((IElementController)element).LogicalChildren.Select(c => Find(c, match)).FirstOrDefault(f => f != null);

        // The device: starts the app named on the command line; a line "resume" on standard input brings it back to the foreground,
        // "offline" and "online" switch the network, "tap TEXT" taps the button showing TEXT, "type PLACEHOLDER=TEXT" types into an entry, "menu" opens the side menu.
        public static void Main(string[] args)
        {
            Start(Assembly.Load(args[0]));
            var commands = new System.Collections.Concurrent.ConcurrentQueue<string>();
            new Thread(() => { string line; while ((line = Console.ReadLine()) != null) commands.Enqueue(line.Trim()); }) { IsBackground = true }.Start();
            while (true)
            {
                RunUntil(() => !commands.IsEmpty, 1);
                if (!commands.TryDequeue(out var command)) continue;
                if (command == "resume") Resume();
                if (command == "offline" || command == "online") Offline = command == "offline";
                if (command == "menu" && Xamarin.Forms.Application.Current.MainPage is MasterDetailPage md) md.IsPresented = true;
                if (command.StartsWith("tap ") && shown != null) Find<Button>(shown, b => b.Text == command.Substring(4))?.SendClicked();
                var typed = command.StartsWith("type ") && shown != null ? command.Substring(5).Split('=', 2) : null;
                if (typed?.Length == 2 && Find<Entry>(shown, e => e.Placeholder == typed[0]) is Entry entry) entry.Text = typed[1];
            }
        }
    }
}
