/*
 * Backs a page that shows an external link in a web view. Initialize reads the url parameter, sets
 * SourceUrl from it, records an open_link analytics event and starts a timer that changes the
 * loader message. The view then reports navigation to DoWebViewNavigating and DoWebViewNavigated,
 * which update the address and replace the progress indicator with the content. Its commands go
 * back or open an article in the main carousel.
 */
using BRINOFEN.Base.Models.Analytic;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Net;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.Web
{
    public class ExternalWebContentPageViewModel : BaseViewModel
    {
        public const string PAGE_NAME = "ExternalWebContentPage";

        private readonly Repository contentRepository;
        private readonly IAnalytics analytics;

        public ExternalWebContentPageViewModel(INavigationService navigationService, Repository contentRepository, IAnalytics analytics) : base(navigationService)
        {
            ClosePage = new DelegateCommand(DoClosePage);
            GoToArticle = new DelegateCommand<string>(DoGoToArticle);

            this.contentRepository = contentRepository;
            this.analytics = analytics;
        }

        public DelegateCommand ClosePage { get; set; }

        public DelegateCommand<string> GoToArticle { get; set; }

        private string _sourceUrl;
        public string SourceUrl
        {
            get { return _sourceUrl; }
            set { SetProperty(ref _sourceUrl, value); }
        }

        /// <summary>
        /// Progress starts visible and content hidden; only DoWebViewNavigated swaps the two.
        /// </summary>
        private bool _showProgress = true;

        public bool ShowProgress
        {
            get { return _showProgress; }
            set { SetProperty(ref _showProgress, value); }
        }

        private bool _showContent = false;

        public bool ShowContent
        {
            get { return _showContent; }
            set { SetProperty(ref _showContent, value); }
        }

        private bool _showContentWeb = false;

        public bool ShowContentWeb
        {
            get { return _showContentWeb; }
            set { SetProperty(ref _showContentWeb, value); }
        }

        private bool _showContentPdf = true;

        public bool ShowContentPdf
        {
            get { return _showContentPdf; }
            set { SetProperty(ref _showContentPdf, value); }
        }

        private string _loaderMessage;
        public string LoaderMessage
        {
            get { return _loaderMessage; }
            set { SetProperty(ref _loaderMessage, value); }
        }

        private CookieContainer _cookiesCont;

        public CookieContainer CookiesCont
        {
            get { return _cookiesCont; }
            set { SetProperty(ref _cookiesCont, value); }
        }

        void DoClosePage()
        {
            this._navigationService.GoBackAsync();
        }

        async void DoGoToArticle(string articleId)
        {
            // The absolute path rebuilds the navigation stack with the master carousel and passes
            // the article id as goToarticleId.
            await this._navigationService.NavigateAsync("/MXMasterDetailPage/BaseNavigationPage/MasterCarousel?goToarticleId=" + articleId);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                // Without a url parameter, nothing is set, logged or timed.
                if (parameters != null && parameters.ContainsKey("url"))
                {
                    string url = (string)parameters["url"];
                    if (Application.Current.Resources["RootParentId"] == (object)"DED61579-D9E8-470D-862E-0EF88E9283E4")
                    {
                        // For this root id, SourceUrl is only set when the link's host is one of
                        // these hosts and a stored access token exists; otherwise it keeps its
                        // previous value.
                        var host = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Host : string.Empty;
                        // An unparsable url leaves host empty, which matches neither host. For
                        // example, a url whose query is "a=1[amp]b=2" ends as "?a=1&b=2&login="
                        // plus the token, while a url with no "?" gets "?login=" plus the token.
                        if ((host.EndsWith(@".publisher.example") || host == @"dx.doi.org") && Application.Current.Properties.ContainsKey("UserAccessToken"))
                        {
                            // "[amp]" stands in for ampersands inside the passed url and is turned
                            // back into "&" before the login token is appended to its query.
                            this.SourceUrl = url.Replace(@"[amp]", "&") + (url.Contains("?") ? "&" : "?") + @"login=" + Application.Current.Properties["UserAccessToken"]?.ToString();
                        }
                    }
                    else
                    {
                        // Other root ids use the url unchanged, with any "[amp]" markers left in
                        // place.
                        this.SourceUrl = url;
                    }

                    // Called after SourceUrl is assigned, since the event reads it.
                    PushEvent();

                    LoaderMessage = "Loading...";
                    int iterations = 0;

                    // The callback runs every 10 seconds and repeats while it returns true. At 10
                    // s the message stays "Loading...", at 20 s it asks the user to wait, at 30 s
                    // it reports connection trouble, and at 40 s the counter resets and the timer
                    // stops. It runs whether or not the page has loaded.
                    Device.StartTimer(new TimeSpan(0, 0, 10), () =>
                    {
                        if (iterations == 0)
                        {
                            LoaderMessage = "Loading...";
                            iterations++;
                            return true;
                        }
                        else if (iterations == 1)
                        {
                            LoaderMessage = "We’re working on connecting you to this service. Please wait…";
                            iterations++;
                            return true;
                        }
                        else if (iterations == 2)
                        {
                            LoaderMessage = "We seem to be having problems connecting you to this service. Please continue waiting or try again shortly.";
                            iterations++;
                            return true;
                        }
                        iterations = 0;
                        return false;
                    });
                }
            }
            catch (Exception)
            {

                throw;
            }

        }

        public void DoWebViewNavigating(string url)
        {
            // Null or blank addresses are ignored, so SourceUrl keeps its last value.
            if (!string.IsNullOrWhiteSpace(url))
            {
                this.SourceUrl = url;
            }
        }

        public void DoWebViewNavigated()
        {
            this.ShowContent = true;
            this.ShowProgress = false;
        }

        private void PushEvent()
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent
            {
                Key = "open_link",
                Value = SourceUrl?.Split(new[] { "?login=" }, StringSplitOptions.None)[0],
                UserInfoKey = "user_authentication_id",
                UserInfoValue = contentRepository.GetCurrentUserId()
            };

            analytics.PushNavigationEvent(analyticsEvent);
        }
    }
}
