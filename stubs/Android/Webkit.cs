// Stand-in for Android.Webkit: a headless web view (it keeps its settings and client; it loads nothing).
using Android.Content;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; }
        public string Url { get; private set; }
        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void LoadUrl(string url) => Url = url;
        // There is no script engine, so the callback is never answered.
        public void EvaluateJavascript(string script, IValueCallback resultCallback) { }
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool AllowContentAccess { get; set; } = true;
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
    }

    public enum CacheModes { Default = -1, NoCache = 2 }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();
        public void RemoveSessionCookie() { }
        public void RemoveAllCookie() { }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public interface IValueCallback : Runtime.IJavaObject { }
}
