// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init with the device's platform services, FormsAppCompatActivity, renderer bases
// and the default WebView renderer.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(WebViewRenderer))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        static readonly object alerts = new object();
        internal static Context Context;

        // The device's answer to every alert: accept (true) or cancel (false, the default).
        public static bool AlertAnswer { get; set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Looper.Prepare();
            Device.PlatformServices = new AndroidPlatformServices();
            // The idiom is fixed to phone here, while Xamarin.Forms picks tablet or phone from the
            // screen's smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterRenderers(Device.GetAssemblies().SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>()).ToArray());
            MessagingCenter.Unsubscribe<Page, AlertArguments>(alerts, "Xamarin.SendAlert");
            // Alerts are answered here without any dialog: one with an Accept button takes
            // AlertAnswer, one without is cancelled, and the choice is printed, unlike
            // Xamarin.Forms, which shows a native alert dialog and waits for the user.
            MessagingCenter.Subscribe<Page, AlertArguments>(alerts, "Xamarin.SendAlert", (page, a) =>
            {
                var accept = AlertAnswer && a.Accept != null;
                Console.WriteLine($"Alert: {a.Title}: {a.Message} -> {(accept ? a.Accept : a.Cancel)}");
                a.SetResult(accept);
            });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// Fixed in this stub: every call counts as already on the main thread and the theme is
        /// always light, where Xamarin.Forms checks the current looper and reads the system's night
        /// mode.
        /// </summary>
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => Looper.Post(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => Looper.PostDelayed(interval, callback);
        public Ticker CreateTicker() => new LooperTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        /// <summary>
        /// Every named colour gives Color.Default, the user store is not offered and opening a URI
        /// only writes a line, where Xamarin.Forms resolves Android's named colours, returns
        /// isolated storage and starts an activity to view the URI.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Console.WriteLine("Open URI: " + uri);
        public void QuitApplication() => Console.WriteLine("Quit application");
        // Views are measured by their native renderers, which the headless device does not run.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(-1, -1));

        // Android's text sizes in sp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body => 16,
            NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12, _ => 14
        };

        sealed class LooperTicker : Ticker
        {
            int generation;

            protected override void EnableTimer()
            {
                var g = ++generation;
                Looper.PostDelayed(TimeSpan.FromMilliseconds(16), () => { if (g != generation) return false; SendSignals(); return true; });
            }

            protected override void DisableTimer() => generation++;
        }
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary here, where Xamarin.Forms supplies styles such as the Device.Styles
        /// text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public class FormsAppCompatActivity : Activity
    {
        Application application;

        protected FormsAppCompatActivity() { }

        /// <summary>
        /// No native content view is built: loading only makes the application current and marks
        /// its pages, now and as pages or a new MainPage arrive, unlike Xamarin.Forms, which also
        /// sets the renderer tree as the activity's content.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = this.application = application;
            application.DescendantAdded += (s, e) => Show(e.Element);
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Show(application); };
            Show(application);
        }

        // A page the device shows has a platform, so its alerts reach the device.
        static void Show(Element element)
        {
            if (element is Page page) page.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren) Show(child);
        }

        protected override void OnStart()
        {
            base.OnStart();
            application?.SendStart();
        }

        protected override void OnPause() => application?.SendSleep();

        protected override void OnResume() => application?.SendResume();
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        ViewGroup ViewGroup { get; }
        VisualElementTracker Tracker { get; }
        void SetElement(VisualElement element);
    }

    // Native views hold no geometry here, so there is no layout to update.
    public class VisualElementTracker
    {
        public void UpdateLayout() { }
    }

    public static class Platform
    {
        static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static IVisualElementRenderer CreateRenderer(VisualElement element)
        {
            // With no renderer registered for the element's type this gives null, where
            // Xamarin.Forms falls back to a default renderer.
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, Forms.Context);
            renderer?.SetElement(element);
            return renderer;
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element) => (IVisualElementRenderer)element.GetValue(RendererProperty);
        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => element.SetValue(RendererProperty, renderer);
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((byte)(255 * self.R), (byte)(255 * self.G), (byte)(255 * self.B), (byte)(255 * self.A));
    }

    public static class ViewExtensions
    {
        public static void SetBackground(this global::Android.Views.View view, Drawable drawable) { }
        public static bool SetElevation(this global::Android.Views.View view, float value) => true;
    }

    public class FormsViewGroup : ViewGroup
    {
        public FormsViewGroup(Context context) : base(context) { }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }
        protected VisualElementRenderer() : base(Forms.Context) { }

        public TElement Element { get; private set; }
        public ViewGroup ViewGroup => this;
        public VisualElementTracker Tracker { get; } = new VisualElementTracker();

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }
        protected ViewRenderer() { }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => null;

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null && CreateNativeControl() is TNativeView control)
                SetNativeControl(control);
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context) { }
        protected override TextView CreateNativeControl() => new TextView(Context);
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }
        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        // The input type that the entry's keyboard asks for.
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Only email gets its own input variation here and every other keyboard gives plain
            // text, while Xamarin.Forms maps numeric, telephone, URL and other keyboards too.
            if (e.NewElement != null)
                Control.SetRawInputType(InputTypes.ClassText | (e.NewElement.Keyboard == Keyboard.Email ? InputTypes.TextVariationEmailAddress : 0));
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context) { }
        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.Button CreateNativeControl() => new global::Android.Widget.Button(Context);
    }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.ListView CreateNativeControl() => new global::Android.Widget.ListView(Context);
    }

    public class ProgressBarRenderer : ViewRenderer<ProgressBar, global::Android.Widget.ProgressBar>
    {
        public ProgressBarRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.ProgressBar CreateNativeControl() => new global::Android.Widget.ProgressBar(Context);
    }

    // The platform's default renderer of Xamarin.Forms' WebView: loads its Source into a native web view whose client
    // raises the element's Navigating (a link or page start, which may cancel it) and Navigated events.
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>, IWebViewDelegate
    {
        public const string AssetBaseUrl = "file:///android_asset/";

        public WebViewRenderer(Context context) : base(context) { }
        protected override global::Android.Webkit.WebView CreateNativeControl() => new global::Android.Webkit.WebView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            Control.SetWebViewClient(new FormsWebViewClient(this));
            Element.Source?.Load(this);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName) Element.Source?.Load(this);
        }

        public void LoadHtml(string html, string baseUrl) => Control.LoadDataWithBaseURL(baseUrl ?? AssetBaseUrl, html, "text/html", "UTF-8", null);
        public void LoadUrl(string url) => Control.LoadUrl(url);

        internal bool SendNavigatingCanceled(string url)
        {
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)Element).SendNavigating(args);
            return args.Cancel;
        }

        internal void SendNavigated(string url, WebNavigationResult result) =>
            ((IWebViewController)Element).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, result));
    }

    sealed class FormsWebViewClient : global::Android.Webkit.WebViewClient
    {
        readonly WebViewRenderer renderer;
        WebNavigationResult result;

        public FormsWebViewClient(WebViewRenderer renderer) => this.renderer = renderer;

        public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, string url) => renderer.SendNavigatingCanceled(url);

        public override void OnPageStarted(global::Android.Webkit.WebView view, string url, global::Android.Graphics.Bitmap favicon)
        {
            result = WebNavigationResult.Success;
            if (url != WebViewRenderer.AssetBaseUrl) renderer.SendNavigatingCanceled(url);
        }

        /// <summary>
        /// Every error gives Failure here, where Xamarin.Forms reports a timeout error as Timeout.
        /// </summary>
        public override void OnReceivedError(global::Android.Webkit.WebView view, global::Android.Webkit.ClientError errorCode, string description, string failingUrl) =>
            result = WebNavigationResult.Failure;

        public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
        {
            if (url != WebViewRenderer.AssetBaseUrl) renderer.SendNavigated(url, result);
        }
    }

    public class NavigationRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationRenderer(Context context) : base(context) { }
    }

    public class MasterDetailRenderer : VisualElementRenderer<MasterDetailPage>
    {
        public MasterDetailRenderer(Context context) : base(context) { }
    }
}
