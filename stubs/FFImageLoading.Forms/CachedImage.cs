// Stand-in for FFImageLoading.Forms (not served here): the CachedImage view's styled properties.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// Only these two properties exist here, while the library's CachedImage also loads and shows
    /// an image from its Source.
    /// </summary>
    public class CachedImage : View
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }
    }
}
