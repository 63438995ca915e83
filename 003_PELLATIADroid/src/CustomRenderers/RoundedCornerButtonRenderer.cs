/*
 * Styles native buttons when they are attached, with a gray background resource, no elevation and
 * mixed-case text. The text and background colors are swapped whenever the button's enabled state
 * changes.
 */
using Android.Content;
using BRINOFEN.Base.CustomRenderers;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;
using Android.Util;
using Android.Graphics.Drawables;

namespace PELLATIA.Droid.CustomRenderers
{
    public class RoundedCornerButtonRenderer : ButtonRenderer
    {
        public RoundedCornerButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                Control.SetBackgroundResource(Resource.Drawable.gray_button_background);
                Control.SetElevation(0.0f);
                Control.SetAllCaps(false);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only IsEnabled changes trigger a recolor, and the string must match the property
            // name exactly.
            if (e.PropertyName == "IsEnabled")
            {
                SetColors();
            }
        }

        /// <summary>
        /// Enabled buttons take the element's TextColor and BackgroundColor, and disabled ones get
        /// white text on light gray. The first call replaces the drawable resource set at attach
        /// time with a flat color.
        /// </summary>
        private void SetColors()
        {
            Control.SetTextColor(Element.IsEnabled ? Element.TextColor.ToAndroid() : global::Android.Graphics.Color.White);

            Control.SetBackgroundColor(Element.IsEnabled ? Element.BackgroundColor.ToAndroid() : global::Android.Graphics.Color.LightGray);
        }
    }
}
