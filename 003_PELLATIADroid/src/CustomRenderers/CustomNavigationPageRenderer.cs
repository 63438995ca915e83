/*
 * Adjusts the hosting activity's action bar each time a navigation page is attached. It hides the
 * icon behind a transparent color drawable and keeps the title visible.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PELLATIA.Droid.CustomRenderers
{
    class CustomNavigationPageRenderer : NavigationRenderer
    {
        public CustomNavigationPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            // The renderer's context is cast to an Activity. ActionBar is null when the activity's
            // theme provides no action bar, and the check below skips that case.
            ActionBar actionbar = ((Activity)Context).ActionBar;

            if (actionbar != null)
            {
                actionbar.SetIcon(new ColorDrawable(Xamarin.Forms.Color.Transparent.ToAndroid()));
                actionbar.SetDisplayShowTitleEnabled(true);
            }
        }
    }
}
