/*
 * Android renderer for the shared ConstrainedLabel control. Once the stock label renderer has
 * built its native text view, the element's MaxLines value is copied onto it.
 */
using Android.Content;
using BRINOFEN.Base.CustomRenderers;
using Android.Util;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PELLATIA.Droid.CustomRenderers
{
    public class ConstrainedLabelRenderer : LabelRenderer
    {
        public ConstrainedLabelRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            var label = Element as ConstrainedLabel;
            // Element must be a ConstrainedLabel here. The base call above has already created
            // Control.
            Control.SetMaxLines(label.MaxLines);
        }
    }
}
