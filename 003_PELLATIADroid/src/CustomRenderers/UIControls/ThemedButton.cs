/*
 * Keeps the native button's background in step with the element's BackgroundColor, setting it on
 * attach and again after every property change. On attach it also turns off all-caps text and
 * removes the state list animator that drives the pressed elevation effect.
 */
using Android.Content;
using BRINOFEN.Base.CustomRenderers;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Xamarin.Essentials;

namespace PELLATIA.Droid.CustomRenderers.UIControls
{
    public class ThemedButton : ButtonRenderer 
    {
        public ThemedButton(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var button = this.Element;

            // This runs for every property change, not only BackgroundColor, so any change
            // reapplies the color.
            Control.SetBackgroundColor(button.BackgroundColor.ToAndroid());
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            // Nothing is set up when the renderer is being detached from its element.
            if (e.NewElement == null) return;

            var button = this.Element;

            this.Control.SetAllCaps(false);
            this.Control.StateListAnimator = null;
            TypedValue color = new TypedValue(); Android.App.Application.Context.Theme.ResolveAttribute(Resource.Attribute.colorPrimary, color, true);
            Control.SetBackgroundColor(button.BackgroundColor.ToAndroid());
        }
    }
}
