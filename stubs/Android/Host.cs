// Stand-in for the Android device itself: starts the app's MainLauncher activity, runs its main loop, logs each page and popup
// shown, and takes the user's touches and keys from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.StandIn
{
    public static class Host
    {
        static readonly Instrumentation system = new Instrumentation();
        static Page mainPage, shown;

        public static Activity Activity { get; private set; }

        // No network (airplane mode): the connectivity service reports no active network and no HTTP request gets through.
        public static bool Offline { get; set; }

        public static Activity Start(Assembly app, bool offline = false)
        {
            Looper.Clear();
            mainPage = shown = null;
            Offline = offline;
            HttpClient.DefaultProxy = new Network();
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
            if (main != null) foreach (var page in main.Navigation.ModalStack.Prepend(main).Concat(PopupNavigation.Instance.PopupStack)) Render(page);
            var top = (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Visible(main?.Navigation.ModalStack.LastOrDefault() ?? main);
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

        // The elements on screen: an invisible element hides its children.
        static IEnumerable<Element> All(Element element) => element is VisualElement v && !v.IsVisible ? Enumerable.Empty<Element>()
            : ((IElementController)element).LogicalChildren.SelectMany(All).Prepend(element);

        static T Find<T>(Element element, Func<T, bool> match) where T : Element => All(element).OfType<T>().FirstOrDefault(match);

        // A tap on the button showing the text, else on the list row whose cell shows it.
        static void Tap(string text)
        {
            if (Find<Button>(shown, b => b.Text == text) is Button button)
            {
                button.SendClicked();
                return;
            }
            foreach (var list in All(shown).OfType<ListView>())
            {
                var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                for (var i = 0; i < cells.Count; i++)
                    if (cells[i] is TextCell cell && cell.Text == text)
                    {
                        list.NotifyRowTapped(i, cell);
                        return;
                    }
            }
            Console.WriteLine("Nothing to tap shows " + text);
        }

        // The hardware back key acts on what is on top: the top popup, else the top modal page, else an open side menu closes,
        // else the main page's own navigation goes back.
        static void Back()
        {
            var main = Xamarin.Forms.Application.Current.MainPage;
            var popups = PopupNavigation.Instance.PopupStack;
            var modal = main.Navigation.ModalStack;
            if (popups.Count > 0)
            {
                if (!popups[popups.Count - 1].SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
            }
            else if (modal.Count > 0)
            {
                if (!modal[modal.Count - 1].SendBackButtonPressed()) main.Navigation.PopModalAsync(false);
            }
            else if (main is MasterDetailPage md && md.IsPresented)
                md.IsPresented = false;
            else if (!main.SendBackButtonPressed())
                Console.WriteLine("Back: nothing to go back to");
        }

        static void Swipe(SwipeDirection direction)
        {
            foreach (var view in All(shown).OfType<View>())
                foreach (var swipe in view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(g => g.Direction.HasFlag(direction)))
                    swipe.SendSwiped(view, direction);
        }

        // A touch on the link whose address or text contains the text, in a native web view on screen.
        static void Link(string text)
        {
            foreach (var web in All(shown).OfType<VisualElement>().SelectMany(v => NativeViews(Platform.GetRenderer(v)?.ViewGroup)).OfType<Webkit.WebView>())
                foreach (var (url, label) in web.Links)
                    if (url.Contains(text) || label.Contains(text))
                    {
                        web.Follow(url);
                        return;
                    }
            Console.WriteLine("No link on screen shows " + text);
        }

        static IEnumerable<Views.View> NativeViews(Views.View view) =>
            view == null ? Enumerable.Empty<Views.View>() : (view as Views.ViewGroup)?.Children.SelectMany(NativeViews).Prepend(view) ?? new[] { view };

        // The device's network: while offline, every HTTP request goes to a proxy that nothing answers.
        sealed class Network : IWebProxy
        {
            public ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => new Uri("http://localhost:0");
            public bool IsBypassed(Uri host) => !Offline;
        }

        // The device: starts the app named on the command line (offline with --offline); lines on standard input act as the device:
        // "resume" brings the app back to the foreground, "offline" and "online" switch the network, "tap TEXT" taps the button or
        // list row showing TEXT, "type PLACEHOLDER=TEXT" types into an entry or editor, "menu" opens the side menu, "back" is the back
        // key, "swipe left|right" swipes the page, "link TEXT" touches a link in a web view, "answer yes|no" sets how alerts are answered.
        public static void Main(string[] args)
        {
            Start(Assembly.Load(args[0]), args.Contains("--offline"));
            var commands = new System.Collections.Concurrent.ConcurrentQueue<string>();
            new Thread(() => { string line; while ((line = Console.ReadLine()) != null) commands.Enqueue(line.Trim()); }) { IsBackground = true }.Start();
            while (true)
            {
                RunUntil(() => !commands.IsEmpty, 1);
                if (!commands.TryDequeue(out var command)) continue;
                var (verb, rest) = command.IndexOf(' ') is var i && i > 0 ? (command.Substring(0, i), command.Substring(i + 1)) : (command, "");
                if (command == "resume") Resume();
                if (command == "offline" || command == "online") Offline = command == "offline";
                if (command == "menu" && Xamarin.Forms.Application.Current.MainPage is MasterDetailPage md) md.IsPresented = true;
                if (command == "back") Back();
                if (verb == "answer") Xamarin.Forms.Forms.AlertAnswer = rest == "yes";
                if (shown == null) continue;
                if (verb == "tap") Tap(rest);
                if (verb == "link") Link(rest);
                if (command == "swipe left" || command == "swipe right") Swipe(command == "swipe left" ? SwipeDirection.Left : SwipeDirection.Right);
                var typed = verb == "type" ? rest.Split('=', 2) : null;
                if (typed?.Length == 2 && Find<InputView>(shown, e => ((e as Entry)?.Placeholder ?? (e as Editor)?.Placeholder ?? "") == typed[0]) is InputView input) input.Text = typed[1];
            }
        }
    }
}
