// Stand-in for the FormsVideoLibrary sample (not served here): video sources and the player view.
using Xamarin.Forms;

namespace FormsVideoLibrary
{
    public abstract class VideoSource : Element
    {
        public static VideoSource FromUri(string uri) => new UriVideoSource { Uri = uri };
    }

    public class UriVideoSource : VideoSource
    {
        public string Uri { get; set; }
    }

    public class VideoPlayer : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer));

        public VideoSource Source
        {
            get => (VideoSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}
