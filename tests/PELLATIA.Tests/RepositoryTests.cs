/*
 * Exercises Repository against the real SQLite file that TestApp provides. The first test writes a
 * user and a text-size setting, then reads them back. The second adds a small article, structure
 * and widget chain with raw SQL on top of the downloaded sample. It then checks the tree lookups,
 * and what each one returns for ids that are not there: null for rows, and an empty string for
 * ids, content and paths.
 */
using System.Collections.Generic;
using System.IO;
using BRINOFEN.Base;
using BRINOFEN.Base.Models.Profile;
using Xunit;

namespace PELLATIA.Tests
{
    public class RepositoryTests
    {
        [Fact]
        public void Repository_writes_and_reads_a_user_and_a_setting_in_the_sqlite_file()
        {
            using var app = new TestApp();
            var repository = app.Resolve<Repository>();

            repository.SaveUserInfo(new AppUser { Id = "user-1", IsCurrentUser = true, IsAuthorized = true, UserToken = "t1" });
            repository.SetTextSizePreset("font-large");

            Assert.Equal("t1", repository.GetCurrentUser().UserToken);
            // The setting is read inside a RunUntil loop because it may be stored later, while the
            // user saved just above is expected at once.
            Assert.True(app.RunUntil(() => repository.GetTextSizePreset() == "font-large"));
            Assert.True(File.Exists(Path.Combine(app.FilesDir, "PELLATIA.db3")));
            // SaveCurrentUserEmail returns the email it stored, and the next line checks that the
            // current user carries it.
            Assert.Equal("reader@example.com", repository.SaveCurrentUserEmail("reader@example.com"));
            Assert.Equal("reader@example.com", repository.GetCurrentUser().UserEmail);
        }

        [Fact]
        public void Lookups_of_the_downloaded_issues_follow_the_tree_and_find_nothing_for_unknown_ids()
        {
            const string Root = "003a99c6-c990-4d1d-a981-0bc998d95fc6", Issue1 = "5b0c1d2e-0001-4a7b-9c10-000000000001", Issue2 = "5b0c1d2e-0002-4a7b-9c10-000000000002";
            using var app = new TestApp();
            StartTests.MainArea(app);
            var repository = app.Resolve<Repository>();
            // Structure ties article a-1 to folder f-1, and WidgetLayout ties widget w-1 to that
            // article, which is enough for the first-article and widget lookups below.
            repository.StandaloneBulkTransaction(new List<string>
            {
                "INSERT INTO Structure VALUES ('s-1', 'a-1', 'f-1', 'ArticleHtml')",
                "INSERT INTO ArticleHtml (Id, Name) VALUES ('a-1', 'Kerb works')",
                "INSERT INTO WidgetLayout VALUES ('wl-1', 'f-1', 'w-1', 'a-1')",
                "INSERT INTO Widget (Id, Name) VALUES ('w-1', 'Latest')",
            });

            Assert.Equal("Kerb works", repository.GetFirstArticleFromIssue("f-1").Name);
            Assert.Null(repository.GetFirstArticleFromIssue("missing"));
            Assert.Equal(("a-1", "Latest"), (repository.GetWidgetLayoutById("wl-1").ContentNodeIds, repository.GetWidgetById("w-1").Name));
            // Of the root's child folders, issue 2 is the one the latest lookup picks, along with
            // its date string as stored.
            Assert.Equal((Issue2, "2025-01-13 08:00:00.000"), (repository.GetLatestFolderByParent(Root).Id, repository.GetDateForLatestFolderByParent(Root)));
            // Issue 1 has no child folders, so both lookups give null.
            Assert.Equal((null, null), (repository.GetLatestFolderByParent(Issue1), repository.GetDateForLatestFolderByParent(Issue1)));
            // For issue 1 the master parent lookup yields an empty string rather than null.
            Assert.Equal(string.Empty, repository.GetMasterParentFolderId(Issue1));
            var content = repository.GetContentForArticleHtmlAsync("missing");
            Assert.True(app.RunUntil(() => content.IsCompleted));
            Assert.Equal((string.Empty, string.Empty), (content.Result, repository.GetContentPathForArticlePdf("missing")));
        }
    }
}
