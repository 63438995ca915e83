/*
 * Checks how the app downloads and updates its content against the CMS that TestApp runs. Each
 * test first brings the app to its main area with MainArea. It then reads the SQLite file directly
 * through Count, or asks the resolved Repository and HttpService. The update test edits the
 * content.json that the CMS serves before it taps Check for update. The failure tests stop the CMS
 * with StopCms and compare ErrorLog row counts taken before and after.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Android.StandIn;
using BRINOFEN.Base;
using BRINOFEN.Base.Models.Enums;
using BRINOFEN.Base.Services;
using BRINOFEN.Base.ViewModels;
using BRINOFEN.Base.ViewModels.Content;
using SQLite;
using Xunit;
using static PELLATIA.Tests.SettingsTests;
using static PELLATIA.Tests.StartTests;

namespace PELLATIA.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// Each call opens its own connection to the app's database file and disposes of it on
        /// return, so the count sees whatever the app has committed by then.
        /// </summary>
        static int Count(TestApp app, string table)
        {
            using var db = new SQLiteConnection(Path.Combine(app.FilesDir, "PELLATIA.db3"));
            return db.ExecuteScalar<int>($"SELECT COUNT(*) FROM {table}");
        }

        [Fact]
        public void First_start_downloads_the_sample_publication_and_the_next_start_opens_it_without_the_slides()
        {
            using var app = new TestApp();
            MainArea(app);

            // These are checked right after MainArea, so the counts come from the first-start
            // download alone.
            Assert.Equal((3, 1, 1, 2), (Count(app, "Folder"), Count(app, "ArticleHtml"), Count(app, "Image"), Count(app, "ContentReferences")));
            Assert.Equal("003a99c6-c990-4d1d-a981-0bc998d95fc6", app.Resolve<Repository>().GetRootNodeId());
            // Starting the host again over the same files models the next start, and the carousel
            // must then come up with no first-start slides in front of it.
            Host.Start(typeof(PELLATIA.Droid.MainActivity).Assembly);
            Assert.True(app.RunUntil(() => app.Shown?.BindingContext is MasterCarouselViewModel));
        }

        [Fact]
        public void Check_for_update_brings_in_a_changed_article_and_with_the_server_down_fails_and_logs_the_error()
        {
            using var app = new TestApp();
            MainArea(app);
            var path = Path.Combine(app.DataDir, "content.json");
            var content = JsonNode.Parse(File.ReadAllText(path));
            var nodes = content["Nodes"].AsArray().Select(n => n["Row"]).ToList();
            // A later UpdatedDate and a new Name on the served article are what the update check
            // has to notice and bring in.
            var article = nodes.Single(r => (string)r["Id"] == "7d2e3f40-0201-4c8d-8e21-000000000201");
            article["UpdatedDate"] = "2025-01-20 08:00:00.000";
            article["Name"] = "Ring road bridge reopens";
            File.WriteAllText(path, content.ToJsonString());

            Menu<SettingsPageViewModel>(app, "Settings");
            Button(app.Shown, "Check for update").SendClicked();
            // The message appears only after the update has run, so the repository read below sees
            // the changed row.
            Open<SettingsPageViewModel>(app, vm => vm.ContentUpdateMessage == "All content is up to date");
            var updated = app.Resolve<Repository>().GetArticleHtml("7d2e3f40-0201-4c8d-8e21-000000000201");
            Assert.Equal(("Ring road bridge reopens", new DateTime(2025, 1, 20, 8, 0, 0)), (updated.Name, updated.UpdatedDateTime));

            // With the CMS stopped the same button must fail, and the ErrorLog count taken first
            // lets the test require at least one new logged error.
            app.StopCms();
            var errors = Count(app, "ErrorLog");
            Button(app.Shown, "Check for update").SendClicked();
            Open<SettingsPageViewModel>(app, vm => vm.ContentUpdateMessage == "We couldn't update the content.");
            Assert.True(Count(app, "ErrorLog") > errors);
        }

        [Fact]
        public void A_managed_download_tries_three_times_with_the_server_down_and_then_gives_up()
        {
            using var app = new TestApp();
            MainArea(app);
            app.StopCms();
            var errors = Count(app, "ErrorLog");

            // The download is called directly; with the server down each attempt fails and is
            // logged, so three tries give exactly three new ErrorLog rows.
            var download = app.Resolve<HttpService>().ManagedDownloadFilePost(ServiceUrl.Get("CONTENT_URL"), ContentPublishingType.IssueBased, 1);
            // RunUntil gets a longer limit of 30 here to leave room for all three attempts.
            Assert.True(app.RunUntil(() => download.IsCompleted, 30));
            Assert.StartsWith("Error: ", download.Result);
            Assert.Equal(errors + 3, Count(app, "ErrorLog"));
        }
    }
}
