/*
 * Drives the CPD forms through their controls as a user would. Field finds an editor on the shown
 * page by the FormQuestion bound to it. Choose answers a select-list question by opening
 * SelectListPage and returning to the form. The planned-learning test fills each kind of field,
 * checks the computed points, saves, and waits for the record to reach the server's userdata file.
 * The MCQ test inserts a test for one article straight into the database and checks that
 * CpdOptionsPage stops offering it once it has been answered.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BRINOFEN.Base;
using BRINOFEN.Base.Models.Content.Learning;
using BRINOFEN.Base.ViewModels.Auxiliary.Cpd;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Xamarin.Forms;
using Xunit;
using static PELLATIA.Tests.SettingsTests;
using static PELLATIA.Tests.StartTests;

namespace PELLATIA.Tests
{
    public class FormsTests
    {
        const string Article = "7d2e3f40-0201-4c8d-8e21-000000000201";

        /// <summary>
        /// Single throws unless exactly one view of type T is bound to that question, so a missing
        /// or duplicated field fails the test here.
        /// </summary>
        static T Field<T>(TestApp app, string questionId) where T : View =>
            All(app.Shown).OfType<T>().Single(v => v.BindingContext is FormQuestion q && q.Id == questionId);

        /// <summary>
        /// The helper waits for the list page and then for the form again, so the caller's next
        /// step acts on the form with the choice already applied.
        /// </summary>
        static void Choose(TestApp app, string questionId, string option)
        {
            Field<Button>(app, questionId).SendClicked();
            Open<SelectListPageViewModel>(app);
            Button(app.Shown, option).SendClicked();
            Open<GenericFormPageViewModel>(app);
        }

        [Fact]
        public void Planned_learning_form_takes_answers_from_its_editors_computes_points_and_is_synced_to_the_server()
        {
            using var app = Started();
            var repository = app.Resolve<Repository>();
            _ = app.App.UserDataManager; // made now (not at the first 20 s tick), so the save's event syncs at once
            Menu<CpdOptionsPageViewModel>(app, "CPD options");
            Button(Top(app), "Planned learning").SendClicked();
            var form = Open<GenericFormPageViewModel>(app, vm => vm.Questions?.Count == 5);

            Field<Entry>(app, "q-title").Text = "Site visit";
            string previous = null;
            // Editing the plan twice checks that the editor reopens with the saved text: null the
            // first time, then the first text. The first text holds an ampersand, and the second
            // is the one that must be kept.
            foreach (var text in new[] { "Scaffold & hoist checks", "Scaffold and crane checks" })
            {
                Field<Button>(app, "q-plan").SendClicked();
                Open<TextEditorPageViewModel>(app);
                var editor = All(app.Shown).OfType<Editor>().Single();
                Assert.Equal(previous, editor.Text);
                editor.Text = previous = text;
                Button(app.Shown, "Done").SendClicked();
                Open<GenericFormPageViewModel>(app);
            }
            Choose(app, "q-activity", "Conference");
            var hours = Field<Entry>(app, "q-hours");
            hours.Text = "2";
            // After SendCompleted on the hours field the form must show 3 points for 2 hours of
            // Conference, both in the view model and as a label.
            hours.SendCompleted();
            Assert.Equal(3, form.Points);
            Assert.Contains(All(app.Shown).OfType<Label>(), l => l.Text == "3 CPD points");
            Close(app, "Save");

            var onServer = Path.Combine(app.DataDir, "userdata", UserId + ".json");
            // This waits for the user-data file on the server side and for a record whose id does
            // not start with '-'. Single below then requires that only one record exists, so the
            // sync did not leave a second copy.
            Assert.True(app.RunUntil(() => File.Exists(onServer) && repository.GetUserContentForUserId(UserId).Any(r => r.Id[0] != '-')));
            var record = repository.GetUserContentForUserId(UserId).Single();
            Assert.Equal(("PlannedLearning", null), (record.ContentType, record.ArticleId));
            // q-date sits at index 1 and is left out here because it holds a date the form fills
            // in; the next line checks it against today's date.
            Assert.Equal(new[] { "Site visit", "Conference", "Scaffold and crane checks", "2" }, form.Questions.Where(q => q.Id != "q-date").Select(q => q.Text));
            Assert.Equal(DateTime.Today, DateTime.Parse(form.Questions[1].Text, CultureInfo.InvariantCulture));
            Assert.Contains(form.Questions[1].Text, record.Content);
            // Points are serialized as a double, hence 3.0 rather than 3.
            Assert.Contains("\"Points\":3.0", record.Content);
            Assert.Contains("Scaffold and crane checks", record.Content);
            Assert.Contains(record.Id, File.ReadAllText(onServer));
        }

        [Fact]
        public void The_article_test_is_offered_until_it_is_answered()
        {
            using var app = Started();
            var repository = app.Resolve<Repository>();
            // An article's test, which the CMS stand-in's content does not hold.
            repository.StandaloneBulkTransaction(new[]
            {
                "INSERT INTO FormQuestion VALUES ('m1', 'SelectList', 'Which loads need a permit?', '[\"All\",\"Abnormal\"]')",
                $"INSERT INTO MCQTest VALUES ('{Article}', 'm1')",
            }.ToList());
            // The master menu's view model provides the NavigateCommand, and the query string
            // passes the article id to CpdOptionsPage under its KEY_ARTICLE_ID.
            var menu = (BaseViewModel)((MasterDetailPage)app.App.MainPage).Master.BindingContext;
            menu.NavigateCommand.Execute($"CpdOptionsPage?{CpdOptionsPageViewModel.KEY_ARTICLE_ID}={Article}");
            Assert.True(Open<CpdOptionsPageViewModel>(app).ArticleHasMcq);
            Button(Top(app), "Answer the MCQ").SendClicked();
            Assert.Equal("m1", Open<GenericFormPageViewModel>(app).Questions.Single().Id);

            // Answering and saving stores an MCQ record tied to the article, which is what
            // ArticleHasMcq must see as false on the next visit.
            Choose(app, "m1", "Abnormal");
            Close(app, "Save");

            Assert.Equal(Article, repository.GetUserContentOfTypeForArticleId(Article, FormType.MCQ).ArticleId);
            menu.NavigateCommand.Execute($"CpdOptionsPage?{CpdOptionsPageViewModel.KEY_ARTICLE_ID}={Article}");
            Assert.False(Open<CpdOptionsPageViewModel>(app).ArticleHasMcq);
        }
    }
}
