/*
 * Drives the app through its first start, pressing buttons found by their text anywhere in the
 * shown page's logical tree and waiting on the shown page's binding context. The online test
 * clicks through the slides, then checks three things: the root carousel has two items, the main
 * page is an MXMasterDetailPage, and the local SQLite file holds every expected table. The offline
 * test expects NoConnectionPage, then calls Host.Start again without the offline argument inside
 * the same TestApp and reaches the carousel through MainArea.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.StandIn;
using BRINOFEN.Base.ViewModels.Content;
using BRINOFEN.Base.Views;
using BRINOFEN.Base.Views.MasterDetailRoot;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace PELLATIA.Tests
{
    public class StartTests
    {
        // The element and everything inside it.
        internal static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        /// <summary>
        /// Single throws when no button or more than one button has this text, so an ambiguous or
        /// missing button fails the test instead of clicking the wrong one.
        /// </summary>
        internal static Button Button(Page page, string text) => All(page).OfType<Button>().Single(b => b.Text == text);

        // Closes the slides of the first start; after the download the root carousel is shown.
        internal static MasterCarouselViewModel MainArea(TestApp app)
        {
            Button(app.Shown, "X").SendClicked();
            // The null-conditional covers moments with no page shown; the 30-second limit leaves
            // time for the download.
            Assert.True(app.RunUntil(() => app.Shown?.BindingContext is MasterCarouselViewModel, 30));
            return (MasterCarouselViewModel)app.Shown.BindingContext;
        }

        [Fact]
        public void First_start_shows_the_slides_over_the_download_and_close_on_the_last_opens_the_root_carousel()
        {
            using var app = new TestApp();
            var start = Assert.IsType<InitialDataLoadingPage>(app.Shown);

            Button(start, "Next").SendClicked();
            Button(start, "Next").SendClicked();
            Button(start, "Close").SendClicked();

            // Two carousel items is what the test's CMS data produces.
            Assert.True(app.RunUntil(() => app.Shown?.BindingContext is MasterCarouselViewModel vm && vm.Items.Count == 2, 30));
            Assert.IsType<MXMasterDetailPage>(app.App.MainPage);
            using var db = new SQLiteConnection(Path.Combine(app.FilesDir, "PELLATIA.db3"));
            var tables = db.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table'");
            // Except keeps only the listed names missing from the database, so this passes exactly
            // when every listed table exists; extra tables do not fail it.
            Assert.Empty(new[] { "Settings", "Folder", "Structure", "ArticleHtml", "ArticlePdf", "WidgetLayout", "Widget", "Image",
                "ContentReferences", "UserContent", "MCQTest", "Form", "FormQuestion", "User", "ErrorLog" }.Except(tables));
        }

        [Fact]
        public void A_first_start_offline_shows_NoConnectionPage_and_the_next_start_online_downloads()
        {
            using var app = new TestApp(offline: true);
            Assert.True(app.RunUntil(() => app.Shown is NoConnectionPage));

            // The same TestApp keeps FilesDir and the environment variables, so this second start
            // sees what the offline start left behind.
            Host.Start(typeof(PELLATIA.Droid.MainActivity).Assembly);
            Assert.Equal(2, MainArea(app).Items.Count);
        }
    }
}
