/*
 * Restyles the native text field for EntryNoUnderline elements. A transparent drawable replaces
 * the underlined background, suggestions are turned off while the existing input type bits are
 * kept, the hint color comes from the element and fixed padding is applied. Password fields load
 * the app's base font from the assets folder, both when attached and again after property changes.
 */
using Android.Content;
using Android.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BRINOFEN.Base.CustomRenderers;
using Android.Graphics;
using Android.Graphics.Drawables;
using BRINOFEN.Base.Infrastructure;

namespace PELLATIA.Droid.CustomRenderers
{
    class EntryNoUnderlineRenderer : EntryRenderer
    {
        public EntryNoUnderlineRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // The element is read before the Control null check, so it must be an EntryNoUnderline
            // whenever this renderer runs.
            var element = Element as EntryNoUnderline;
            var popupHintColor = element.HintTextColor;

            if (Control != null)
            {
                GradientDrawable gd = new GradientDrawable();
                gd.SetColor(Android.Graphics.Color.Transparent);
                Control.SetBackground(gd);
                // OR-ing keeps the class and variation bits that the base renderer already set,
                // such as password, and only adds the no-suggestions flag.
                Control.SetRawInputType(Control.InputType | InputTypes.TextFlagNoSuggestions);
                Control.SetHintTextColor(popupHintColor.ToAndroid());
                // Padding is in raw pixels: 7 left and right, 20 top and bottom.
                Control.SetPadding(7, 20, 7, 20);

                if (Element.IsPassword)
                {
                    // The path is built from the constant: a font named X is loaded from
                    // Fonts/X.ttf in the app's assets.
                    Typeface tf = Typeface.CreateFromAsset(Context.Assets, $"Fonts/{MXConstants.CURRENT_APP_BASE_FONT}.ttf");
                    Control.SetTypeface(tf, TypefaceStyle.Normal);
                }

                // Email entries keep the email variation on top of the input type set above.
                if (Element.Keyboard == Keyboard.Email) Control.SetRawInputType(Control.InputType | InputTypes.TextVariationEmailAddress);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // This is reapplied on every property change of a password entry, not only when
            // IsPassword itself changes.
            if (Element.IsPassword)
            {
                Typeface tf = Typeface.CreateFromAsset(Context.Assets, $"Fonts/{MXConstants.CURRENT_APP_BASE_FONT}.ttf");
                Control.SetTypeface(tf, TypefaceStyle.Normal);
            }
        }
    }
}
