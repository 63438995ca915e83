/*
 * Tests reading in the main area: the issue carousel, the article web view and what its links
 * open. Reader stores a signed-in user before MainArea so that paid articles open. OpenFromMenu
 * taps a row of the master menu's Nodes list. Article waits until the carousel's current item is
 * the given article and its MXWebView exists, then returns that view. Link handling is observed
 * through popups on PopupNavigation's stack, through pages shown over the carousel, and through
 * the lines the host writes to Console, which one test captures by swapping Console.Out.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.StandIn;
using BRINOFEN.Base;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.CustomRenderers;
using BRINOFEN.Base.Models.Profile;
using BRINOFEN.Base.ViewModels;
using BRINOFEN.Base.ViewModels.Content;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using BRINOFEN.Base.ViewModels.Web;
using BRINOFEN.Base.Views.Content;
using BRINOFEN.Base.Views.Menu;
using FormsVideoLibrary;
using Rg.Plugins.Popup.Services;
using PELLATIA.Droid.CustomRenderers;
using Prism.Events;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace PELLATIA.Tests
{
    public class MainAreaTests
    {
        // The first download brings issue 2 (whose only article is paid); issue 1 stays to be downloaded.
        const string Article2 = "7d2e3f40-0201-4c8d-8e21-000000000201";

        // A signed-in reader in the root carousel.
        static void Reader(TestApp app)
        {
            // The user is saved before MainArea, so the app starts with an authorized current user
            // and does not ask for login on the paid article.
            app.Resolve<Repository>().SaveUserInfo(new AppUser { Id = "u1", IsCurrentUser = true, IsAuthorized = true });
            StartTests.MainArea(app);
        }

        // Taps the menu's row of the root folder at index (0: issue 1, 1: issue 2).
        static void OpenFromMenu(TestApp app, int index) =>
            ((MenuPage)((MasterDetailPage)app.App.MainPage).Master).FindByName<ListView>("Nodes").NotifyRowTapped(index, null);

        static MXWebView Article(TestApp app, string id)
        {
            // Position is checked against Items.Count before indexing, since the list may still be
            // filling while the carousel loads.
            Assert.True(app.RunUntil(() => app.Shown?.BindingContext is MasterCarouselViewModel c && c.Items.Count > c.Position
                && c.Items[c.Position].Id == id && StartTests.All(app.Shown).OfType<MXWebView>().Any()));
            return StartTests.All(app.Shown).OfType<MXWebView>().Single();
        }

        [Fact]
        public void An_issue_from_the_menu_shows_its_article_and_each_special_link_opens_what_handles_it_and_the_reference_is_copied()
        {
            using var app = new TestApp();
            Reader(app);
            OpenFromMenu(app, 1);
            var web = Article(app, Article2);
            // The article is rendered from an HTML string with the asset folder as its base, and
            // its body carries the text-size class, which is font-regular when no size has been
            // chosen.
            var source = (HtmlWebViewSource)web.Source;
            Assert.Contains("class=\"font-regular\"", source.Html);
            Assert.Equal("file:///android_asset/", source.BaseUrl);

            // Links handed to the host show up only as "Open URI:" and "Clipboard:" lines on the
            // console, so Console.Out is swapped for a StringWriter; the finally puts it back even
            // when an assertion fails.
            var stdout = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                var popups = PopupNavigation.Instance.PopupStack;
                var links = Regex.Matches(source.Html, "<a href=\"([^\"]+)\"");
                // The sample article holds seven links, and each must either open a popup or page
                // or be handed to the host as a URI.
                Assert.Equal(7, links.Count);
                foreach (Match link in links)
                {
                    var url = link.Groups[1].Value;
                    web.SendLinkClicked(url);
                    Page opened = null;
                    // opened is the top popup, or else the shown page unless it is still the
                    // carousel. The wait also ends once the host has logged the URI, and then
                    // opened stays null. The url doubles as the failure message.
                    Assert.True(app.RunUntil(() => (opened = popups.LastOrDefault() ?? (app.Shown is MasterCarousel ? null : app.Shown)) != null
                        || output.ToString().Contains("Open URI: " + url)), url);
                    // The view model of what opened decides which checks apply, and any other kind
                    // fails the test through default.
                    switch (opened?.BindingContext)
                    {
                        case ViewReferencePopupPageViewModel reference:
                            Assert.True(app.RunUntil(() => reference.PlainReferenceText != null));
                            // A reference link ends in the reference's number, so its plain text
                            // must start with that character followed by ". ", as in a link ending
                            // in 2 giving "2. ...".
                            Assert.StartsWith(url[^1] + ". ", reference.PlainReferenceText);
                            StartTests.Button(opened, "COPY").SendClicked();
                            Assert.True(app.RunUntil(() => output.ToString().Contains("Clipboard: " + reference.PlainReferenceText)));
                            break;
                        case ImageGalleryPageViewModel gallery:
                            Assert.True(app.RunUntil(() => gallery.Images != null));
                            Assert.EndsWith("/cover.png", gallery.Images[gallery.Position]);
                            break;
                        case VideoPlayerPageViewModel video:
                            Assert.Equal(url.Substring("videoLink_".Length), ((UriVideoSource)video.VideoSource).Uri);
                            break;
                        case ExternalWebContentPageViewModel external:
                            Assert.Equal(url, external.SourceUrl);
                            Assert.True(app.RunUntil(() => external.ShowContent && !external.ShowProgress), url);
                            break;
                        // When nothing opened, only mail and PDF links may have been handed to the
                        // host, and continue skips the Close step since there is nothing to close.
                        case null:
                            Assert.True(url.StartsWith("mailto:") || url.EndsWith(".pdf"), url);
                            continue;
                        default:
                            throw new Exception(url + " opened " + opened);
                    }
                    StartTests.Button(opened, "Close").SendClicked();
                    // Each link must leave the popup stack empty and the carousel on screen, or
                    // the next click would be judged against the wrong page.
                    Assert.True(app.RunUntil(() => popups.Count == 0 && app.Shown is MasterCarousel));
                }
            }
            finally
            {
                Console.SetOut(stdout);
            }
        }

        [Fact]
        public void An_issue_not_yet_downloaded_is_downloaded_when_opened_from_the_menu_and_shows_its_articles_and_its_PDF_page_link_moves_the_carousel()
        {
            using var app = new TestApp();
            Reader(app);
            // Row 0 is issue 1, which the first download did not bring, so opening it has to
            // download it first.
            OpenFromMenu(app, 0);
            Assert.Contains("Winter safety checks", ((HtmlWebViewSource)Article(app, "7d2e3f40-0101-4c8d-8e21-000000000101").Source).Html);
            // A count of one means the issue came in on the first download attempt.
            Assert.Equal(1, app.App.Properties["DownloadAttemptsCount"]);
            Assert.Contains(app.Resolve<Repository>().GetFoldersWithTimeStampsByParent(), f => f.Key == "5b0c1d2e-0001-4a7b-9c10-000000000001");

            // A left swipe on the slide moves the carousel to the issue's PDF page.
            var slide = app.Shown.FindByName<ContentView>("Slide");
            slide.GestureRecognizers.OfType<SwipeGestureRecognizer>().First().SendSwiped(slide, SwipeDirection.Left);
            var pdf = Assert.IsType<MXCustomPdfWebView>(slide.Content);
            Assert.Equal("supplement.pdf", pdf.Uri);
            Android.Webkit.WebView web = null;
            // The native WebView exists only once the renderer has been created during the app
            // loop, so it is waited for before its client is driven.
            Assert.True(app.RunUntil(() => (web = (Platform.GetRenderer(pdf) as MXCustomPdfWebViewRenderer)?.Control) != null));
            // A true result means the PDF view handles the page link itself instead of loading it,
            // and the carousel must then come back to the article.
            Assert.True(web.WebViewClient.ShouldOverrideUrlLoading(web, "https://www.siteworksweekly.example/supplement/1"));
            Article(app, "7d2e3f40-0101-4c8d-8e21-000000000101");
        }

        [Fact]
        public void A_paid_article_without_a_signed_in_user_opens_LoginPage_over_the_carousel_and_Close_or_signing_in_returns_to_it()
        {
            using var app = new TestApp();
            StartTests.MainArea(app);
            OpenFromMenu(app, 1);
            // No user is saved in this test, so opening the paid article shows the login page
            // instead of the article.
            Assert.True(app.RunUntil(() => app.Shown?.BindingContext is BaseLoginPageViewModel));
            StartTests.Button(app.Shown, "Close").SendClicked();
            Assert.True(app.RunUntil(() => app.Shown is MasterCarousel));
            // Running the app for another second lets any late navigation happen before the test
            // checks that the carousel stayed at position 0 and was not replaced.
            app.RunUntil(() => false, 1);
            Assert.Equal(0, Assert.IsType<MasterCarouselViewModel>(app.Shown.BindingContext).Position);
            Assert.IsType<MasterCarousel>(app.Shown);

            OpenFromMenu(app, 1);
            Assert.True(app.RunUntil(() => app.Shown?.BindingContext is BaseLoginPageViewModel));
            // The first Entry takes the user name and the second the password.
            var entries = StartTests.All(app.Shown).OfType<Entry>().ToList();
            entries[0].Text = "reader@siteworksweekly.example";
            entries[1].Text = "read-2026";
            StartTests.Button(app.Shown, "Login").SendClicked();
            // After login the carousel must go on to the paid article that asked for it.
            Article(app, Article2);
        }

        [Fact]
        public void Go_to_article_in_a_reference_popup_opens_a_new_main_area_at_that_article_where_a_link_opens_one_popup()
        {
            using var app = new TestApp();
            Reader(app);
            var slide = app.Shown.FindByName<ContentView>("Slide");
            // Swiping the first slide leads to the issue list, whose row 0 is tapped once a label
            // starting with "Issue 2" is shown.
            slide.GestureRecognizers.OfType<SwipeGestureRecognizer>().First().SendSwiped(slide, SwipeDirection.Left);
            Assert.True(app.RunUntil(() => StartTests.All(app.Shown).OfType<Label>().Any(l => l.Text.StartsWith("Issue 2"))));
            StartTests.All(app.Shown).OfType<ListView>().Single().NotifyRowTapped(0, null);
            // The current MainPage is kept so the test can see that Go to article replaced it with
            // a new main area.
            var main = app.App.MainPage;
            Article(app, Article2).SendLinkClicked("localReference_ref2");
            Assert.True(app.RunUntil(() => PopupNavigation.Instance.PopupStack.Count == 1));
            StartTests.Button(PopupNavigation.Instance.PopupStack[0], "Go to article").SendClicked();

            Assert.True(app.RunUntil(() => app.App.MainPage != main && PopupNavigation.Instance.PopupStack.Count == 0));
            var web = Article(app, Article2);
            // The new main area takes the issue's name as its title.
            Assert.Equal("Issue 2 - January 13, 2025", app.Shown.Title);
            web.SendLinkClicked("localReference_ref1");
            // After one second exactly one popup may be open, so a second handler reacting to the
            // same click would show up here.
            app.RunUntil(() => false, 1);
            Assert.Single(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public void A_text_size_chosen_in_settings_from_the_menu_reloads_the_article_with_it()
        {
            using var app = new TestApp();
            Reader(app);
            OpenFromMenu(app, 1);
            Article(app, Article2);
            // Settings is opened from the master menu while the article is on screen, so closing
            // it returns to the same carousel.
            StartTests.Button(((MasterDetailPage)app.App.MainPage).Master, "Settings").SendClicked();
            Assert.True(app.RunUntil(() => app.Shown?.BindingContext is SettingsPageViewModel));
            var settings = (SettingsPageViewModel)app.Shown.BindingContext;
            settings.ChangeTextSize.Execute("font-large");
            settings.ClosePage.Execute(null);

            // Article waits for the carousel again, and the reloaded HTML must carry the new size
            // class.
            Assert.Contains("class=\"font-large\"", ((HtmlWebViewSource)Article(app, Article2).Source).Html);
        }

        [Fact]
        public void Issues_whose_names_hold_an_ampersand_keep_their_whole_titles_opened_from_a_slide_and_from_the_menu()
        {
            var names = new[] { "Issue 1 - Roads & Rail", "Issue 2 - Roads & Bridges" };
            using var app = new TestApp();
            Reader(app);
            for (var i = 0; i < 2; i++)
                app.Resolve<Repository>().ExecuteSQLCommand($"UPDATE Folder SET Name = '{names[i]}' WHERE Id = '5b0c1d2e-000{i + 1}-4a7b-9c10-00000000000{i + 1}'");
            var shown = app.Shown;
            // Restarting the host makes the carousel read the renamed folders.
            Host.Start(typeof(PELLATIA.Droid.MainActivity).Assembly);
            Assert.True(app.RunUntil(() => app.Shown != shown && app.Shown is MasterCarousel));
            shown = app.Shown;
            var slide = shown.FindByName<ContentView>("Slide");
            slide.GestureRecognizers.OfType<SwipeGestureRecognizer>().First().SendSwiped(slide, SwipeDirection.Left);
            Assert.True(app.RunUntil(() => StartTests.All(shown).OfType<ListView>().Any()));

            StartTests.All(shown).OfType<ListView>().Single().NotifyRowTapped(0, null);
            // The title must keep everything after the ampersand, here when the issue is opened
            // from the slide's list and next when it is opened from the menu.
            Assert.True(app.RunUntil(() => app.Shown is MasterCarousel && app.Shown.Title == names[1]));
            OpenFromMenu(app, 0);
            Assert.True(app.RunUntil(() => app.Shown is MasterCarousel && app.Shown.Title == names[0]));
        }

        [Fact]
        public void With_the_publisher_root_the_access_token_goes_only_to_publisher_links_and_joins_their_query()
        {
            using var app = new TestApp();
            StartTests.MainArea(app);
            // This RootParentId selects the publisher root, under which the stored UserAccessToken
            // is added to links.
            app.App.Resources["RootParentId"] = "DED61579-D9E8-470D-862E-0EF88E9283E4";
            app.App.Properties["UserAccessToken"] = "t1";
            // The publisher link already has a query, so the token joins it with "&login=t1"; the
            // other link names a domain only inside its query and expects a null SourceUrl.
            foreach (var (url, expected) in new[] { ("https://journals.publisher.example/view?id=1", "https://journals.publisher.example/view?id=1&login=t1"),
                ("https://www.example.com/cite?doi=dx.doi.org/10.1/x", null) })
            {
                // Publishing LoadExternalWebContentEvent opens ExternalWebContentPage with the URL
                // it builds, and Close must return to the carousel before the next case.
                app.Resolve<IEventAggregator>().GetEvent<LoadExternalWebContentEvent>().Publish(url);
                Assert.Equal(expected, SettingsTests.Open<ExternalWebContentPageViewModel>(app).SourceUrl);
                StartTests.Button(app.Shown, "Close").SendClicked();
                Assert.True(app.RunUntil(() => app.Shown is MasterCarousel));
            }
        }
    }
}
