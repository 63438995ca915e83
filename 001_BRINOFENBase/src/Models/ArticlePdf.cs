/*
 * Shows a PDF article in a custom web view and turns taps on links whose last path segment is a
 * number into a carousel jump. LoadSelf takes the path from the repository, and the link handler
 * publishes a zero-based index through the event aggregator, so it needs the three-argument
 * constructor.
 */
using BRINOFEN.Base.CustomRenderers;
using Prism.Events;
using System.Linq;
using Xamarin.Forms;
using BRINOFEN.Base.Events;

namespace BRINOFEN.Base.Models
{
    public class ArticlePdf : NodeBase
    {
        IEventAggregator _eventAggregator;
        IFileAccessService _fileAccessService;
        public ArticlePdf()
        {

        }

        public ArticlePdf(string id)
        {
            Id = id;
        }

        public ArticlePdf(string id, IEventAggregator eventAggregator, IFileAccessService fileAccessService)
        {
            Id = id;
            _eventAggregator = eventAggregator;
            _fileAccessService = fileAccessService;
        }
        public string Name { get; set; }
        public string Summary { get; set; }
        public string PdfFileLocation { get; set; }


        public override View LoadSelf()
        {
            var uri = MXRepo.Repository.GetContentPathForArticlePdf(Id);

            var webView = new MXCustomPdfWebView
            {
                Uri = uri,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
                
            };
            webView.LinkClickedEvent += (args) =>
            {
                // Blank links are ignored.
                if (string.IsNullOrWhiteSpace(args.Link))
                {
                    return;
                }

                // For a link ending in "/page/5" the last segment "5" parses and becomes index 4;
                // non-numeric endings publish nothing.
                var slicedLink = args.Link.Split('/').Last();
                var slicedInt = -1;
                if (int.TryParse(slicedLink, out slicedInt))
                {
                    slicedInt--;
                    this._eventAggregator.GetEvent<SetCarouselPositionByIndexEvent>().Publish(slicedInt);
                }
            };

            return webView;
        }
    }
}
