/*
 * Hosts an Android WebView for the shared HybridWebView element and passes the loaded page's HTML
 * back to it. The renderer creates the web view once, with JavaScript on and caching off, clears
 * cookies, installs a HybridWebViewClient and loads the element's Uri. When a page finishes
 * loading, the client runs a script that returns the document's outer HTML. A
 * HybridWebViewCallback decodes that result and sends it through RaiseSourceReceivedEvent to the
 * element's SendSourceReceived. The client holds the renderer only through a weak reference, and
 * it hands mailto links to the system launcher instead of loading them.
 */
using System;
using Android.Content;
using Android.Webkit;
using BRINOFEN.Base.CustomRenderers;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

namespace PELLATIA.Droid.CustomRenderers
{
    public class HybridWebViewRenderer : ViewRenderer<BRINOFEN.Base.CustomRenderers.HybridWebView, global::Android.Webkit.WebView>
    {
        Context _context;
        global::Android.Webkit.WebView _webView;
        /// <summary>
        /// Set from Element on each OnElementChanged call. RaiseSourceReceivedEvent forwards the
        /// HTML to whichever element this field holds at that moment.
        /// </summary>
        HybridWebView _hybridWebView;

        public HybridWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BRINOFEN.Base.CustomRenderers.HybridWebView> e)
        {
            base.OnElementChanged(e);
            _hybridWebView = Element;

            // The native view is built only the first time. Later element changes reuse it.
            if (Control == null)
            {
                _webView = new global::Android.Webkit.WebView(_context);
                _webView.Settings.JavaScriptEnabled = true;
                _webView.Settings.AllowContentAccess = true;
                _webView.Settings.CacheMode = CacheModes.NoCache;
                CookieManager.Instance.RemoveSessionCookie();
                CookieManager.Instance.RemoveAllCookie();
                _webView.SetWebViewClient(new HybridWebViewClient(this));

                SetNativeControl(_webView);
            }
            // Cookies are cleared again before the detached element's Cleanup runs.
            if (e.OldElement != null)
            {
                var hybridWebView = e.OldElement;
                CookieManager.Instance.RemoveSessionCookie();
                CookieManager.Instance.RemoveAllCookie();
                hybridWebView.Cleanup();
            }
            if (e.NewElement != null)
            {
                // A null, empty or whitespace Uri leaves the view unloaded.
                if (!string.IsNullOrWhiteSpace(Element.Uri))
                {
                    CookieManager.Instance.RemoveSessionCookie();
                    CookieManager.Instance.RemoveAllCookie();
                    Control.LoadUrl(Element.Uri);
                }
            }
        }

        public void RaiseSourceReceivedEvent(string htmlContent)
        {
            _hybridWebView.SendSourceReceived(htmlContent);
        }
    }

    internal class HybridWebViewClient : WebViewClient
    {
        /// <summary>
        /// The reference is weak, so the client does not keep the renderer alive. Once the renderer
        /// has been collected, no page source is fetched.
        /// </summary>
        readonly WeakReference<HybridWebViewRenderer> _webViewRenderer;

        public HybridWebViewClient(HybridWebViewRenderer webViewRenderer)
        {

            _webViewRenderer = new WeakReference<HybridWebViewRenderer>(webViewRenderer);
        }

        public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, string url)
        {
            // Only URLs that begin with mailto are intercepted. Returning true stops the WebView
            // from loading them itself.
            if (url.StartsWith("mailto"))
            {
                Launcher.OpenAsync(url);
                return true;
            }

            return base.ShouldOverrideUrlLoading(view, url);
        }

        public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);
            // When the renderer is gone, TryGetTarget leaves hybridRenderer null, so the fetch
            // below is skipped.
            if (!_webViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer))
            {
                base.OnPageFinished(view, url);
            }

            //fetch the source
            if (hybridRenderer != null)
            {
                var callback = new HybridWebViewCallback { hybridRenderer = hybridRenderer };
                view.EvaluateJavascript("document.documentElement.outerHTML", callback);
            }
        }
    }

    internal class HybridWebViewCallback : Java.Lang.Object, IValueCallback
    {
        /// <summary>
        /// Set by OnPageFinished before the callback is handed to EvaluateJavascript.
        /// </summary>
        public HybridWebViewRenderer hybridRenderer;

        // The script's result comes as a JSON value: the page's HTML as a string literal.
        public void OnReceiveValue(Java.Lang.Object value)
        {
            hybridRenderer.RaiseSourceReceivedEvent(Newtonsoft.Json.JsonConvert.DeserializeObject<string>(value.ToString()));
        }
    }
}
