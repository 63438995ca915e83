// Stand-in for Android.Webkit: a headless web view. It fetches what it is given (a file address is read), tells its client,
// hands the loaded page to the one script the app runs, and follows a touched link as Android does. It draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        internal static readonly HttpClient Http = new HttpClient();

        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; } = new WebViewClient();
        public string Url { get; private set; }
        // The loaded page's content (HTML, or a PDF's bytes as text).
        internal string Content { get; private set; }
        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public async void LoadUrl(string url)
        {
            Url = url;
            WebViewClient.OnPageStarted(this, url, null);
            try
            {
                var uri = new Uri(url);
                Content = uri.IsFile ? await System.IO.File.ReadAllTextAsync(uri.LocalPath)
                    : uri.Scheme.StartsWith("http") ? await Http.GetStringAsync(uri) : throw new NotSupportedException(url);
                Console.WriteLine($"Web view: {url} loaded \"{Title}\"");
            }
            catch (Exception e) when (e is HttpRequestException || e is System.IO.IOException || e is NotSupportedException || e is UriFormatException)
            {
                Content = null;
                Console.WriteLine($"Web view: {url} not loaded ({e.Message})");
                WebViewClient.OnReceivedError(this, ClientError.Connect, e.Message, url);
            }
            WebViewClient.OnPageFinished(this, url);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl;
            Content = data;
            Console.WriteLine($"Web view: {baseUrl} loaded \"{Title}\"");
            WebViewClient.OnPageStarted(this, baseUrl, null);
            Looper.Post(() => WebViewClient.OnPageFinished(this, baseUrl));
        }

        // The links of the loaded page: an HTML page's anchors (address, text), a PDF's link annotations.
        internal IEnumerable<(string Url, string Text)> Links => Regex.Matches(Content ?? "", "<a\\s[^>]*?href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.Singleline)
            .Select(m => (m.Groups[1].Value, Regex.Replace(m.Groups[2].Value, "<[^>]*>", "")))
            .Concat(Regex.Matches(Content ?? "", @"/URI\s*\(([^)]*)\)").Select(m => (m.Groups[1].Value, m.Groups[1].Value)));

        string Title => Regex.Match(Content ?? "", "<title>(.*?)</title>").Groups[1].Value;

        // Only the page's own HTML is known to this web view's script engine; other scripts give null.
        public void EvaluateJavascript(string script, IValueCallback resultCallback) =>
            Looper.Post(() => resultCallback?.OnReceiveValue(new Java.Lang.String(
                JsonSerializer.Serialize(script == "document.documentElement.outerHTML" ? Content : null))));

        // A touch on a link: the client may take it over; otherwise the web view loads it.
        internal void Follow(string url)
        {
            if (!WebViewClient.ShouldOverrideUrlLoading(this, url)) LoadUrl(url);
        }
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool AllowContentAccess { get; set; } = true;
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
    }

    public enum CacheModes { Default = -1, NoCache = 2 }

    public enum ClientError { Connect = -6 }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();
        public void RemoveSessionCookie() { }
        public void RemoveAllCookie() { }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
    }

    public interface IValueCallback : Runtime.IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }
}
