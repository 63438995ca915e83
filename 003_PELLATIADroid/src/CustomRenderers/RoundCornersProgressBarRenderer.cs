/*
 * Colors and resizes the native progress bar for RoundCornersProgressBar elements once, when a new
 * element is attached. ProgressColor tints the progress drawable, ProgressBackgroundColor tints
 * the indeterminate drawable, and CornerRadius becomes a vertical scale factor.
 */
using Android.Content;
using Android.Graphics;
using BRINOFEN.Base.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PELLATIA.Droid.CustomRenderers
{
    class RoundCornersProgressBarRenderer : ProgressBarRenderer
    {
        public RoundCornersProgressBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ProgressBar> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
                return;

            if (Control != null)
            {
                this.UpdateBarColor();
            }
        }

        private void UpdateBarColor()
        {
            var element = Element as RoundCornersProgressBar;

            var progressColor = element.ProgressColor;
            var backgroundColor = element.ProgressBackgroundColor;

            Control.IndeterminateDrawable.SetColorFilter(backgroundColor.ToAndroid(), PorterDuff.Mode.SrcIn);
            Control.ProgressDrawable.SetColorFilter(progressColor.ToAndroid(), PorterDuff.Mode.SrcIn);

            // CornerRadius scales the bar's height: a value of 4 makes it four times as tall, and
            // 0 flattens it completely.
            Control.ScaleY = (float)element.CornerRadius;
        }
    }
}
