// Stand-in for the FormsVideoLibrary sample (not served here): video sources.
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
}
