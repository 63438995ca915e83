/*
 * Extends the stock web view renderer for MXWebView elements with touch logging and optional link
 * interception. Each element property change re-subscribes the touch and scroll handlers on the
 * native view. When the element's OverrideUrls is set, the same step installs a fresh Client. That
 * Client passes any URL containing one of the MXConstants.SPECIAL_BEHAVIOR_LINKS entries to
 * SendLinkClicked, which forwards it to the element. The WebView loads every other URL itself.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using BRINOFEN.Base.CustomRenderers;
using BRINOFEN.Base.Infrastructure;
using System.Linq;
using Xamarin.Forms.Platform.Android;

namespace PELLATIA.Droid.CustomRenderers
{
    public class MXWebViewRenderer : WebViewRenderer
    {
        private int oldScroll;
        private global::Android.Webkit.WebView _webView;
        private MXWebView _mxWebView;
        /// <summary>
        /// Holds the Y of the last Down event, in view pixels. Move events measure their offset
        /// from it.
        /// </summary>
        private float _startEventY;
        private float _heightChange;

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            // The hard cast requires every element handled here to be an MXWebView.
            _mxWebView = (MXWebView)Element;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control != null)
            {
                // Runs on every property change, so the handlers are removed before they are added again.
                Control.Touch -= ExtendedWebViewRenderer_Touch;
                Control.Touch += ExtendedWebViewRenderer_Touch;
                Control.ScrollChange -= Control_ScrollChange;
                Control.ScrollChange += Control_ScrollChange;

                // A new Client is created on every property change while OverrideUrls is true, and
                // it replaces the one set before.
                if (_mxWebView.OverrideUrls)
                {
                    Control.SetWebViewClient(new Client(this));
                }
            }
        }

        public void SendLinkClicked(string url)
        {
            _mxWebView.SendLinkClicked(url);
        }

        private void Control_ScrollChange(object sender, global::Android.Views.View.ScrollChangeEventArgs e)
        {

        }

        #region Constructors

        public MXWebViewRenderer(Context context) : base(context) { }

        #endregion
        private void ExtendedWebViewRenderer_Touch(object sender, global::Android.Views.View.TouchEventArgs e)
        {
            Console.WriteLine("ExtendedWebViewRenderer_Touch");

            var evt = e.Event;

            oldScroll = ScrollY;
            // Masking removes the pointer-index bits, so the action can be compared directly
            // against Down and Move.
            var current = evt.Action & MotionEventActions.Mask;

            switch(current)
            {
                case MotionEventActions.Down:
                    _startEventY = evt.GetY();
                    _heightChange = 0;
                    Console.WriteLine("START start ", _startEventY);
                    break;
                case MotionEventActions.Move:

                    var delta = evt.GetY() - _startEventY;
                    // Example: a start of 100, a current Y of 160 and a _heightChange of 0 give a
                    // realDelta of 60.
                    var realDelta = evt.GetY() + _heightChange - _startEventY;
                    Console.WriteLine("scrolling delta is {0}, change {1}, start {2}", realDelta, _heightChange, _startEventY);
                    break;
            }
            // Leaving Handled false lets the WebView process the touch as well, so its own
            // scrolling and taps still work.
            e.Handled = false;
        }
    }

    class Client : WebViewClient
    {
        /// <summary>
        /// A weak reference, so this client does not keep the renderer alive. When the renderer is
        /// gone, the default loading decision applies.
        /// </summary>
        readonly WeakReference<MXWebViewRenderer> _webViewRenderer;

        public Client(MXWebViewRenderer webViewRenderer)
        {
            _webViewRenderer = new WeakReference<MXWebViewRenderer>(webViewRenderer);
        }

        public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, string url)
        {
            if (!_webViewRenderer.TryGetTarget(out var renderer))
            {
                return base.ShouldOverrideUrlLoading(view, url);
            }

            // This is a substring test: a URL matches if it contains any entry anywhere, not only
            // at the start.
            if (MXConstants.SPECIAL_BEHAVIOR_LINKS.Any(x => url.Contains(x)))
            {
                renderer.SendLinkClicked(url);
                return true;
            }

            // Returning false lets the WebView load all other URLs itself.
            return false;
        }
    }
}
