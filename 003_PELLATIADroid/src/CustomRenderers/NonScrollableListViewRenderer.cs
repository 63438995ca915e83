/*
 * Hides both scrollbars on the native list behind each ListView this renderer handles. Only the
 * scrollbar indicators are turned off, not scrolling.
 */
using BRINOFEN.Base.CustomRenderers;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PELLATIA.Droid.CustomRenderers
{
    public class NonScrollableListViewRenderer : ListViewRenderer
    {
        public NonScrollableListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            // Returns early when no native list exists yet.
            if (Control == null)
                return;

            Control.VerticalScrollBarEnabled = false;
            Control.HorizontalScrollBarEnabled = false;
        }
    }
}
