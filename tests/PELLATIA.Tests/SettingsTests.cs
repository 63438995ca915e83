using System;
using System.Linq;
using BRINOFEN.Base;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Messages;
using BRINOFEN.Base.Models.Profile;
using BRINOFEN.Base.ViewModels;
using BRINOFEN.Base.ViewModels.Content;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Events;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using static PELLATIA.Tests.StartTests;

namespace PELLATIA.Tests
{
    public class SettingsTests
    {
        internal const string UserId = "8d3f2c1a-reader";

        // The app past its first-start slides on the root carousel, with the reader signed in (stored as sign-in stores it).
        internal static TestApp Started()
        {
            var app = new TestApp();
            foreach (var text in new[] { "Next", "Next", "Close" }) Button(app.Shown, text).SendClicked();
            Assert.True(app.RunUntil(() => app.Shown?.BindingContext is MasterCarouselViewModel vm && vm.Items.Count == 2, 30));
            app.Resolve<Repository>().SaveUserInfo(new AppUser { Id = UserId, IsAuthorized = true, IsCurrentUser = true, UserToken = "tok-reader-1",
                LoginType = "reader", LastAuth = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"), CPDYear = DateTime.UtcNow.Year.ToString() });
            return app;
        }

        // The page on top: a popup, else the page on screen.
        internal static Page Top(TestApp app) => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? app.Shown;

        internal static T Open<T>(TestApp app, Func<T, bool> ready = null) where T : class
        {
            Assert.True(app.RunUntil(() => Top(app)?.BindingContext is T vm && (ready == null || ready(vm))));
            return (T)Top(app).BindingContext;
        }

        // Taps an entry of the master menu and waits for its page.
        internal static T Menu<T>(TestApp app, string entry) where T : class
        {
            Button(((MasterDetailPage)app.App.MainPage).Master, entry).SendClicked();
            return Open<T>(app);
        }

        [Fact]
        public void Text_size_is_stored_and_the_carousel_shows_the_article_in_it()
        {
            using var app = Started();
            app.Resolve<IEventAggregator>().GetEvent<ContentMenuNavigationEvent>().Publish(new ContentNavigationMessage { NodeId = "5b0c1d2e-0002-4a7b-9c10-000000000002" });
            Open<MasterCarouselViewModel>(app, vm => vm.Items.Count == 1);
            var carouselPage = app.Shown;
            Menu<SettingsPageViewModel>(app, "Settings");

            Button(app.Shown, "Large").SendClicked();

            var repository = app.Resolve<Repository>();
            Assert.True(app.RunUntil(() => repository.GetTextSizePreset() == "font-large"));
            var html = ((HtmlWebViewSource)All(carouselPage).OfType<WebView>().Single().Source).Html;
            Assert.Contains("class=\"font-large\"", html);
            Assert.Equal(FontAttributes.Bold, Button(app.Shown, "Large").FontAttributes);
        }

        [Fact]
        public void Reset_app_keeps_everything_on_cancel_and_on_yes_empties_the_database_and_opens_InitialDataLoadingPage()
        {
            using var app = Started();
            var repository = app.Resolve<Repository>();
            var articles = repository.CountArticles();
            Menu<SettingsPageViewModel>(app, "Settings");

            Button(app.Shown, "Reset app").SendClicked();
            app.RunUntil(() => false, 0.5);
            Assert.Equal((articles, UserId), (repository.CountArticles(), repository.GetCurrentUserId()));
            Assert.IsType<SettingsPageViewModel>(app.Shown.BindingContext);

            try
            {
                Forms.AlertAnswer = true;
                Button(app.Shown, "Reset app").SendClicked();
                Open<InitialDataLoadingPageViewModel>(app);
                Assert.Equal((0, null), (repository.CountArticles(), repository.GetCurrentUserId()));
            }
            finally
            {
                Forms.AlertAnswer = false;
            }
        }
    }
}
