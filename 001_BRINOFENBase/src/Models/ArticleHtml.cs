/*
 * Builds a web view that shows an HTML article loaded from the repository, fills its placeholders
 * from app properties, and turns taps on special links into app-wide events. LoadSelf creates the
 * MXWebView and, depending on the platform, hooks either its Navigating event (iOS) or its
 * link-click event. Both paths end in HandleSpecialLinkBehavior, which picks a case by substring
 * and publishes through the event aggregator. Open-state flags in Application.Current.Properties
 * stop repeat taps from opening a second popup, gallery or external page, and nothing here sets
 * them back to false. CleanupEvents detaches the iOS handler from the view kept in Myself.
 */
using BRINOFEN.Base.Services.Interfaces;
using System;
using BRINOFEN.Base.CustomRenderers;
using Xamarin.Forms;
using BRINOFEN.Base.Messages;
using Prism.Events;
using System.Linq;
using BRINOFEN.Base.Infrastructure;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Models.Content;
using System.Globalization;

namespace BRINOFEN.Base.Models
{
    /// <summary>
    /// LoadSelf and the link handlers use the aggregator and file service, so only instances built
    /// with the three-argument constructor can render and handle links; the other constructors
    /// leave both null.
    /// </summary>
    public class ArticleHtml : NodeBase, IContent
    {
        IEventAggregator _eventAggregator;
        IFileAccessService _fileAccessService;

        /// <summary>
        /// Holds the combined delegate attached to the web view's Navigating event on iOS;
        /// CleanupEvents removes it from the view and nulls it so the next LoadSelf starts a fresh
        /// chain.
        /// </summary>
        public EventHandler<WebNavigatingEventArgs> NavigationEventHandler;
        public EventHandler<WebLinkClickedEventArgs> LinkClickedEventHandler;
        public ArticleHtml()
        {

        }

        public ArticleHtml(string id)
        {
            Id = id;
        }

        public ArticleHtml(string id, IEventAggregator eventAggregator, IFileAccessService fileAccessService)
        {
            Id = id;
            _eventAggregator = eventAggregator;
            _fileAccessService = fileAccessService;
        }

        public string Name { get; set; }
        public string Summary { get; set; }
        public string Content { get; set; }
        public string PlainTextContent { get; set; }
        public string ImageId { get; set; }
        public string WebLink { get; set; }
        public string UpdatedDate { get; set; }
        /// <summary>
        /// Parses UpdatedDate in the same format as PublishedDateTime.
        /// </summary>
        public DateTime UpdatedDateTime
        {
            get
            {
                // Parses on every read and requires the exact pattern including milliseconds; a
                // null value throws ArgumentNullException and any other layout throws
                // FormatException.
                return DateTime.ParseExact(UpdatedDate, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// These declarations hide the NodeBase members of the same names, so code holding the
        /// object as NodeBase reads the base properties instead.
        /// </summary>
        public string PublishedDate { get; set; }
        public DateTime PublishedDateTime
        {
            get
            {
                return DateTime.ParseExact(PublishedDate, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
        }
        public bool MyProperty { get; set; }
        public bool IsFreeContent { get; set; }
        /// <summary>
        /// Not stored in the SQLite table; LoadSelf sets it to the most recently built view so
        /// CleanupEvents knows which view to unhook.
        /// </summary>
        [SQLite.Ignore]
        public MXWebView Myself { get; set; }

        /// <summary>
        /// Does nothing until LoadSelf has run; it only touches the Navigating subscription, not
        /// LinkClickedEventHandler.
        /// </summary>
        public void CleanupEvents()
        {
            if (Myself != null)
            {
                Myself.Navigating -= NavigationEventHandler;
                NavigationEventHandler = null;
            }
        }

        public override View LoadSelf()
        {
            var parentContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            MXWebView webView = new MXWebView
            {               
                OverrideUrls = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand                
            };

            webView.RegisterAction(RegisteredAction);

            // On iOS the Navigating event is used because its args let OnNavigatingHandler cancel
            // the navigation; other platforms react through the view's link-click event.
            if (Device.RuntimePlatform == "iOS")
            {
                if (NavigationEventHandler != null)
                {
                    var allRefferences = NavigationEventHandler.GetInvocationList();                    
                }

                // Each call to LoadSelf adds another lambda, so NavigationEventHandler keeps
                // growing until CleanupEvents clears it.
                NavigationEventHandler += (sender, e) =>
                {
                    OnNavigatingHandler(sender, e);
                };

                webView.Navigating += NavigationEventHandler;

            } else {
                LinkClickedEventHandler += (sender, e) =>
                {
                    LinkClickedHandler(e);
                };

                // The private method is subscribed directly, so the lambda added to
                // LinkClickedEventHandler above is never invoked by the web view.
                webView.LinkClickedEvent += LinkClickedHandler;
            }


            // The placeholder replacements below run on this string in order, before it is handed
            // to the view.
            string article = MXRepo.Repository.GetContentForArticleHtml(Id);

            string pathToEmbeddedFonts = "file://" + this._fileAccessService.GetLocalFilePath("Images");

            // The indexer and cast require a "TextSize" entry holding a string; without the key
            // this throws KeyNotFoundException.
            article = article.Replace("font-placeholder-class", (string)Application.Current.Properties["TextSize"]);

            if (Application.Current.Properties.ContainsKey("SearchTerm"))
            {
                // The search term is injected only when present and non-blank; HTML-encoding keeps
                // characters such as & or < from breaking the markup, so "a&b" becomes "a&amp;b".
                if (!string.IsNullOrWhiteSpace((string)Application.Current.Properties["SearchTerm"]))
                {
                    article = article.Replace("SEARCH_TERM_PLACEHOLDER", System.Net.WebUtility.HtmlEncode((string)Application.Current.Properties["SearchTerm"]));
                }
            }

            // Adds the font stylesheet and viewport meta just before each closing head tag; the
            // relative stylesheet href resolves against BaseUrl below.
            article = article.Replace("</head>", "<link rel=\"stylesheet\" type=\"text/css\" href=\"EmbeddedAppFonts.css\"><meta name=\"viewport\" content=\"initial-scale=1.0\"/></head>");

            article = article.Replace("[APP_LOCAL_PATH]", pathToEmbeddedFonts);

            // The platform-specific IBaseUrl gives relative references in the HTML, such as the
            // stylesheet, a location to resolve against.
            var webViewSource = new HtmlWebViewSource
            {
                Html = article,
                BaseUrl = DependencyService.Get<IBaseUrl>().Get()
            };


            webView.Source = webViewSource;

            Myself = webView;

            parentContainer.Children.Add(webView);
            return parentContainer;
        }

        /// <summary>
        /// Only links containing one of the SPECIAL_BEHAVIOR_LINKS entries are handled; all others
        /// are left alone here.
        /// </summary>
        void LinkClickedHandler(WebLinkClickedEventArgs args)
        {
            if (MXConstants.SPECIAL_BEHAVIOR_LINKS.Any(x => args.Link.Contains(x)))
            {
                HandleSpecialLinkBehavior(args.Link);
            }
        }

        void OnNavigatingHandler(object sender, WebNavigatingEventArgs e)
        {
            // Special links are cancelled so the view stays on the article while the app handles
            // them; other URLs navigate normally.
            if (MXConstants.SPECIAL_BEHAVIOR_LINKS.Any(x => e.Url.Contains(x)))
            {
                e.Cancel = true;
                HandleSpecialLinkBehavior(e.Url);
            }
        }

        void HandleSpecialLinkBehavior(string link)
        {
            if (!link.Contains("forms.zohopublic.com"))
            {
                if (link.Contains("videoLink"))
                {
                    var resStr = "";
                    try
                    {
                        // "videoLink_" is 10 characters, so a link ending in "videoLink_42" yields
                        // "42"; if Substring throws, the empty string is published.
                        resStr = link.Substring(link.IndexOf("videoLink_") + 10);
                    }
                    catch (Exception ex)
                    {

                    }


                    _eventAggregator.GetEvent<OpenVideoPlayerPageEvent>().Publish(resStr);
                }
                else if (link.Contains("mailto:"))
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        // On iOS the email service gets the address with the "mailto:" prefix
                        // removed; elsewhere the system opens the mailto URI.
                        DependencyService.Get<IEmailService>().SendEmail(string.Empty, string.Empty, new string[] { link.Replace("mailto:", "") });
                    }
                    else
                    {
                        Device.OpenUri(new Uri(link));
                    }
                }
                else if (link.Contains("https://") || link.Contains("http://"))
                {
                    // PDF links go to the native browser event; other web links are loaded in-app
                    // once the guard below allows it.
                    if (link.Contains(".pdf"))
                    {
                        this._eventAggregator.GetEvent<OpenExternalContentInNativeBrowserEvent>().Publish(link);
                    }
                    else
                    {
                        // The flag defaults to false, and setting it to true makes further taps do
                        // nothing until it is reset outside this class.
                        if (!Application.Current.Properties.ContainsKey("IsExternalWebPageDisplayed"))
                        {
                            Application.Current.Properties["IsExternalWebPageDisplayed"] = false;
                        }

                        if (!(bool)Application.Current.Properties["IsExternalWebPageDisplayed"])
                        {
                            Application.Current.Properties["IsExternalWebPageDisplayed"] = true;
                            _eventAggregator.GetEvent<LoadExternalWebContentEvent>().Publish(link);
                        }
                    }

                }
                else if (link.Contains("localReference_"))
                {
                    // A reference popup that is already open blocks a second one; the flag is set
                    // before publishing.
                    if (Application.Current.Properties.ContainsKey("IsReferencePoppOpen"))
                    {
                        if ((bool)Application.Current.Properties["IsReferencePoppOpen"])
                            return;
                    }

                    Application.Current.Properties["IsReferencePoppOpen"] = true;

                    // "localReference_" is 15 characters, so "#localReference_7" gives ReferenceId
                    // "7".
                    LoadReferenceMessage msg = new LoadReferenceMessage
                    {
                        ArticleId = Id,
                        ReferenceId = link.Substring(link.IndexOf("localReference_") + 15)
                    };

                    _eventAggregator.GetEvent<LoadReferenceEvent>().Publish(msg);
                }
                else if (link.Contains("imageGalleryHref"))
                {
                    // The gallery stays closed while the search-result page flag is true, and a
                    // gallery that is already open is not opened again.
                    if (Application.Current.Properties.ContainsKey("IsSearchResultDisplayPageOpen"))
                    {
                        if ((bool)Application.Current.Properties["IsSearchResultDisplayPageOpen"])
                        {
                            return;
                        }
                    }

                    if (Application.Current.Properties.ContainsKey("IsImageGalerryOpen"))
                    {
                        if ((bool)Application.Current.Properties["IsImageGalerryOpen"])
                        {
                            return;
                        }
                    }

                    Application.Current.Properties["IsImageGalerryOpen"] = true;
                    var resStr = "";
                    try
                    {
                        // "imageGalleryHref_" is 17 characters, so "imageGalleryHref_img3" gives
                        // "img3"; if Substring throws, the empty id is sent.
                        resStr = link.Substring(link.IndexOf("imageGalleryHref_") + 17);
                    }
                    catch (Exception ex)
                    {

                    }

                    var msg = new ImageGalleryArticleAndSelectedImageIdsMessage
                    {
                        ArticleId = Id,
                        SelectedImageId = resStr
                    };
                    
                    _eventAggregator.GetEvent<OpenImageGalleryEvent>().Publish(msg);
                    
                }
            }
        }

        /// <summary>
        /// The web view calls this with its flag; it is sent under "ScrollMessage" with this
        /// article as the sender.
        /// </summary>
        void RegisteredAction(bool showCustomNavBar)
        {
            MessagingCenter.Send(this, "ScrollMessage", showCustomNavBar);
        }
    }
}
