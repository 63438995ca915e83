/*
 * Animates a ProgressBar toward a bound value through an attached double property, so markup can
 * set AnimatedProgress instead of Progress.
 */
using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
    public static class AttachedProperties
    {
        public static BindableProperty AnimatedProgressProperty =
          BindableProperty.CreateAttached(
             "AnimatedProgress",
             typeof(double),
             typeof(ProgressBar),
             default(double),
             propertyChanged: (b, o, n) =>
             ProgressBarProgressChanged((ProgressBar)b, (double)n)
         );

        private static void ProgressBarProgressChanged(ProgressBar progressBar, double progress)
        {
            progressBar.CancelAnimations();

            // A target of 0 snaps the bar empty at once; any other value animates over 3000 ms,
            // after the running animation is cancelled.
            uint duration = (uint)(progress == 0 ? 0 : 3000);
            progressBar.ProgressTo(progress, duration, Easing.SinOut);
        }

    }
}
