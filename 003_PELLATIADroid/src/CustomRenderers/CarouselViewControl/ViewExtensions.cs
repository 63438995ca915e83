/*
 * Turns a Xamarin.Forms view into a laid-out Android ViewGroup of a given size. It creates and
 * attaches a platform renderer for the view, then lays out both the Forms view and the native
 * group.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidView = Android.Views.View;
using AndroidViewGroup = Android.Views.ViewGroup;
using Rect = Xamarin.Forms.Rectangle;

namespace PELLATIA.Droid.CustomRenderers.CarouselViewControl
{
    public static class ViewExtensions
    {

        public static AndroidViewGroup ToAndroid(this View view, Rect size)
        {
            // Each call sets a newly created renderer on the view, so any renderer set earlier is
            // replaced.
            Xamarin.Forms.Platform.Android.Platform.SetRenderer(view, Xamarin.Forms.Platform.Android.Platform.CreateRenderer(view));
            var vre = Xamarin.Forms.Platform.Android.Platform.GetRenderer(view);
            var viewGroup = vre.ViewGroup;

            vre.Tracker.UpdateLayout();

            var layoutParams = new AndroidViewGroup.LayoutParams((int)size.Width, (int)size.Height);
            viewGroup.LayoutParameters = layoutParams;
            view.Layout(size);
            // The native bounds come from WidthRequest and HeightRequest, which need not match
            // size.
            viewGroup.Layout(0, 0, (int)view.WidthRequest, (int)view.HeightRequest);

            return viewGroup;
        }
    }
}
