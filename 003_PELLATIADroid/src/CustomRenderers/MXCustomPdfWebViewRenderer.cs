/*
 * Android renderer that shows an MXCustomPdfWebView's Uri in a native WebView with JavaScript on.
 * The WebView is created only on the first OnElementChanged. Its PdfClient holds the renderer
 * through a weak reference, so the client alone does not keep the renderer alive.
 */
using System;
using Android.Content;
using Android.Webkit;
using BRINOFEN.Base.CustomRenderers;
using BRINOFEN.Base.Services;
using Xamarin.Forms.Platform.Android;

namespace PELLATIA.Droid.CustomRenderers
{
    public class MXCustomPdfWebViewRenderer : ViewRenderer<MXCustomPdfWebView, global::Android.Webkit.WebView>
    {
        Context _context;

        public MXCustomPdfWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MXCustomPdfWebView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                var webView = new global::Android.Webkit.WebView(_context);
                webView.Settings.JavaScriptEnabled = true;
                webView.SetWebViewClient(new PdfClient(this));
                SetNativeControl(webView);
            }
            // Runs again for each new element, so a reused renderer loads the new element's Uri
            // into the same WebView.
            if (e.NewElement != null && !string.IsNullOrWhiteSpace(Element.Uri))
            {
                // A downloaded PDF lies in the images folder; a server address is loaded as it is.
                var location = ImageHandler.GetImageLocation(Element.Uri);
                Control.LoadUrl(location.StartsWith("http") ? location : "file://" + location);
            }
        }
    }

    class PdfClient : WebViewClient
    {
        readonly WeakReference<MXCustomPdfWebViewRenderer> _webViewRenderer;

        public PdfClient(MXCustomPdfWebViewRenderer webViewRenderer)
        {
            _webViewRenderer = new WeakReference<MXCustomPdfWebViewRenderer>(webViewRenderer);
        }

        // Every link touched in the PDF goes to the element, which turns page links into a carousel position.
        public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, string url)
        {
            if (_webViewRenderer.TryGetTarget(out var renderer))
                renderer.Element?.SendLinkClicked(url);
            // Returning true, even with the renderer gone, stops the WebView from loading the link
            // itself.
            return true;
        }
    }
}
