/*
 * Restyles the native multi-line text box behind each Editor this renderer handles. It uses a
 * transparent background, shows at least five lines, turns suggestions off and makes hint text
 * white.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using Android.Content.Res;
using Android.Graphics.Drawables;
using BRINOFEN.Base.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PELLATIA.Droid.CustomRenderers
{
    class EditorNoUnderlineRenderer : EditorRenderer
    {
        public EditorNoUnderlineRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // A plain GradientDrawable with a transparent fill replaces the default underlined
                // background.
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent);
                Control.SetBackground(gd);
                Control.SetMinLines(5);
                Control.SetRawInputType(InputTypes.TextFlagNoSuggestions);
                Control.SetHintTextColor(ColorStateList.ValueOf(Android.Graphics.Color.White));
            }
        }
    }
}
