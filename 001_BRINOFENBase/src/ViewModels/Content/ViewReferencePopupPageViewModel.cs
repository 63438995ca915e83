/*
 * Shows one reference from an article in a web view popup. Initialize loads the reference pieces
 * for the articleId and referenceId it is given and joins them into one HTML string. That string
 * is both the web view content and the text copied to the clipboard. Tapped http or https links
 * are intercepted: PDFs open externally after the user confirms, and other links are published as
 * an event before the popup closes. GoToArticle resets navigation to the carousel at the stored
 * article.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using BRINOFEN.Base.Events;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;

using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.Content
{
    public class ViewReferencePopupPageViewModel : BaseViewModel, INavigationAware
    {
        private readonly Repository _contentRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPageDialogService _dialogService;

        public string ArticleId { get; set; }

        public ViewReferencePopupPageViewModel(INavigationService navigationService,
            Repository contentRepository,
            IEventAggregator eventAggregator, IPageDialogService dialogService) : base(navigationService)
        {
            _contentRepository = contentRepository;
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;

            // The source is created once here. Initialize later writes its Html property rather
            // than assigning a new source.
            HtmlReferenceSource = new HtmlWebViewSource();
            CopyToClipboard = new DelegateCommand(DoCopyToClipboard);
            ClosePage = new DelegateCommand(DoClosePage);
            GoToArticle = new DelegateCommand(DoGoToArticleAsync);

            // This is the initial button state. Copying switches it to COPIED in green, and
            // nothing in this class switches it back.
            CopyButtonText = "COPY";
            CopyButtonColor = Color.Black;
        }

        private string copyButtonText; 
        public string CopyButtonText
        {
            get => copyButtonText;
            set => SetProperty(ref copyButtonText, value);
        }

        private Color copyButtonColor;
        public Color CopyButtonColor
        {
            get => copyButtonColor;
            set => SetProperty(ref copyButtonColor, value);
        }

        private async void DoGoToArticleAsync()
        {
            // The leading '/' makes this an absolute navigation that replaces the whole stack. If
            // Initialize did not receive an article id, ArticleId is null and the query value is
            // empty.
            await _navigationService.NavigateAsync($"/MXMasterDetailPage/BaseNavigationPage/MasterCarousel?goToarticleId={ArticleId}");
        }
        

        private Xamarin.Forms.HtmlWebViewSource _htmlReferenceSource;
        public Xamarin.Forms.HtmlWebViewSource HtmlReferenceSource
        {
            get => _htmlReferenceSource;
            set => SetProperty(ref _htmlReferenceSource, value);
        }

        public string PlainReferenceText{ get; set; }

        public DelegateCommand CopyToClipboard { get; set; }

        public DelegateCommand ClosePage { get; set; }

        public DelegateCommand GoToArticle { get; set; }


        public void DoClosePage()
        {
            _navigationService.GoBackAsync();
        }

        private async void DoCopyToClipboard()
        {
            // The regex removes every tag, including the "</br>" separators, so "a</br>b" is
            // copied as "ab". If Initialize never set PlainReferenceText, it is null and
            // Regex.Replace throws.
            await Clipboard.SetTextAsync(Regex.Replace(PlainReferenceText, "<[^>]*>", string.Empty));
            CopyButtonText = "COPIED";
            CopyButtonColor = Color.Green;
        }

        public async void OnNavigatingHandler(object sender, WebNavigatingEventArgs e)
        {
            // The scheme check matches anywhere in the URL. Any URL without either scheme is left
            // for the web view to load.
            if (e.Url.Contains("https://") || e.Url.Contains("http://"))
            {
                // Navigation is cancelled before the first await, so the web view never loads the
                // link itself.
                e.Cancel = true;
                if (e.Url.Contains(".pdf"))
                {
                    // DisplayAlertAsync returns true only when the user picks "OK". Cancel leaves
                    // the popup open without opening the link.
                    var answer = await _dialogService.DisplayAlertAsync("External Content", "You are trying to open a pdf in an external browser", "OK", "Cancel");
                    if (answer)
                    {
                        Device.OpenUri(new Uri(e.Url));
                    }
                    return;
                }

                // The URL is published before the popup starts closing.
                _eventAggregator.GetEvent<LoadExternalWebContentEvent>().Publish(e.Url);
                _navigationService.GoBackAsync();
            }
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            _navigationService.GetNavigationUriPath();
            // Both keys must be present. Otherwise nothing is loaded and the web view stays empty.
            if (parameters != null && parameters.ContainsKey("articleId") && parameters.ContainsKey("referenceId"))
            {
                ArticleId = (string)parameters["articleId"];
                var citationContent = await _contentRepository.GetReferenceContentByArticleIdAndReferenceId((string)parameters["articleId"], (string)parameters["referenceId"]);

                // The pieces are joined with an HTML line break. For example, the pieces "a" and
                // "b" become "a</br>b".
                PlainReferenceText = string.Join("</br>", citationContent);

                HtmlReferenceSource.Html = PlainReferenceText;
            }
        }
    }
}
