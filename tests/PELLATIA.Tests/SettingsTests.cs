/*
 * Holds the shared helpers that the other test classes import statically, plus the tests for the
 * pages behind the master menu. Started clicks through the first-start slides, waits for the
 * two-issue carousel and saves a signed-in user. Top, Open, Menu and Close then drive navigation
 * by waiting on the binding context of the topmost popup or page. Each test opens one menu entry,
 * acts on it, and checks both the view model and what the Repository stored.
 */
using System;
using System.Linq;
using BRINOFEN.Base;
using BRINOFEN.Base.Infrastructure;
using BRINOFEN.Base.Models.Profile;
using BRINOFEN.Base.ViewModels;
using BRINOFEN.Base.ViewModels.Auxiliary;
using BRINOFEN.Base.ViewModels.Auxiliary.MemberCardPages;
using BRINOFEN.Base.ViewModels.Auxiliary.User;
using BRINOFEN.Base.ViewModels.Content;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using static PELLATIA.Tests.StartTests;

namespace PELLATIA.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// This matches the id, and the token below matches the token, that sign-in stores for the
        /// sample reader in SignInTests.
        /// </summary>
        internal const string UserId = "8d3f2c1a-reader";

        // The app past its first-start slides on the root carousel, with the reader signed in (stored as sign-in stores it).
        internal static TestApp Started()
        {
            var app = new TestApp();
            // Two Next taps and a Close get past the first-start slides.
            foreach (var text in new[] { "Next", "Next", "Close" }) Button(app.Shown, text).SendClicked();
            // Two items means both issues are in the carousel, and the limit of 30 leaves time for
            // the first download.
            Assert.True(app.RunUntil(() => app.Shown?.BindingContext is MasterCarouselViewModel vm && vm.Items.Count == 2, 30));
            // CPDYear is set to this year, which the CPD year test then advances by one.
            app.Resolve<Repository>().SaveUserInfo(new AppUser { Id = UserId, IsAuthorized = true, IsCurrentUser = true, UserToken = "tok-reader-1",
                LoginType = "reader", LastAuth = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"), CPDYear = DateTime.UtcNow.Year.ToString() });
            return app;
        }

        // The page on top: a popup, else the page on screen.
        internal static Page Top(TestApp app) => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? app.Shown;

        /// <summary>
        /// ready lets a caller also wait for the view model to finish loading; without it, the page
        /// being on top is enough. The binding context is read again after the wait and cast to T.
        /// </summary>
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

        // Taps a button on the page on top and waits until the carousel is back on screen.
        internal static void Close(TestApp app, string button)
        {
            Button(Top(app), button).SendClicked();
            // Open waits for the carousel's view model on top, so Close also proves that the page
            // or popup went away.
            Open<MasterCarouselViewModel>(app);
        }

        // That the carousel reloads the article in the new size is MainAreaTests' text size test.
        [Fact]
        public void Text_size_from_its_button_is_stored_and_shown_as_selected()
        {
            using var app = Started();
            Menu<SettingsPageViewModel>(app, "Settings");

            Button(app.Shown, "Large").SendClicked();

            var repository = app.Resolve<Repository>();
            Assert.True(app.RunUntil(() => repository.GetTextSizePreset() == "font-large"));
            // The size is stored both in the repository and under TextSize in
            // Application.Current.Properties.
            Assert.Equal("font-large", Application.Current.Properties["TextSize"]);
            // Only the chosen size's button may be bold.
            Assert.Equal(new[] { "Large" }, All(app.Shown).OfType<Button>().Where(b => b.FontAttributes == FontAttributes.Bold).Select(b => b.Text));
        }

        [Fact]
        public void Reset_app_keeps_everything_on_cancel_and_on_yes_empties_the_database_and_opens_InitialDataLoadingPage()
        {
            using var app = Started();
            var repository = app.Resolve<Repository>();
            var articles = repository.CountArticles();
            Menu<SettingsPageViewModel>(app, "Settings");

            Button(app.Shown, "Reset app").SendClicked();
            // AlertAnswer is false at this point, so the reset confirmation is declined, and half
            // a second later nothing may have changed.
            app.RunUntil(() => false, 0.5);
            Assert.Equal((articles, UserId), (repository.CountArticles(), repository.GetCurrentUserId()));
            Assert.IsType<SettingsPageViewModel>(app.Shown.BindingContext);

            try
            {
                // AlertAnswer true makes the confirmation answer yes; the finally sets it back so
                // later tests see a declining alert again.
                Forms.AlertAnswer = true;
                Button(app.Shown, "Reset app").SendClicked();
                Open<InitialDataLoadingPageViewModel>(app);
                // Resetting empties the articles and leaves no current user.
                Assert.Equal((0, null), (repository.CountArticles(), repository.GetCurrentUserId()));
            }
            finally
            {
                Forms.AlertAnswer = false;
            }
        }

        [Fact]
        public void Manage_downloads_lists_the_downloaded_issues()
        {
            using var app = Started();
            Menu<SettingsPageViewModel>(app, "Settings");
            Button(app.Shown, "Manage downloads").SendClicked();
            Open<ManageLocalDownloadsViewModel>(app, vm => vm.Issues != null);
            // Only issue 2 is listed, because it is the one the first download brought.
            Assert.Equal(new[] { "Issue 2 - January 13, 2025" }, All(app.Shown).OfType<Label>().Select(l => l.Text));
        }

        [Fact]
        public void Profile_edit_is_saved_for_the_current_user()
        {
            using var app = Started();
            Menu<EditProfilePageViewModel>(app, "Edit profile");
            All(app.Shown).OfType<Entry>().Single(e => e.Placeholder == "Email").Text = "site.reader@example.com";
            Close(app, "Save");
            Assert.Equal("site.reader@example.com", app.Resolve<Repository>().GetCurrentUser().UserEmail);
        }

        [Fact]
        public void Cpd_year_advances_once_and_is_refused_a_second_time()
        {
            using var app = Started();
            var repository = app.Resolve<Repository>();
            // The user's CPD year starts at this year, so the first start moves both CPD year
            // fields to next year, and the second must be refused and leave them there.
            var next = (DateTime.UtcNow.Year + 1).ToString();
            foreach (var title in new[] { "New CPD year started", "Unable to start new CPD year" })
            {
                var vm = Menu<ChangeCPDYearPageViewModel>(app, "CPD year");
                Button(app.Shown, "Start new CPD year").SendClicked();
                // Step two shows in both cases, so only its title tells success apart from
                // refusal.
                Assert.Equal((false, true, title), (vm.IsStepOneVisible, vm.IsStepTwoVisible, vm.SecondStepTitle));
                Assert.Equal((next, next), (repository.GetCurrentUser().CPDYear, repository.GetCurrentUser().ActiveCPDYear));
                Close(app, "Close");
            }
        }

        [Fact]
        public void Member_card_shows_the_card_held_in_the_permission_list_and_otherwise_the_not_a_member_state()
        {
            using var app = Started();
            var repository = app.Resolve<Repository>();
            // A permission list that holds a card gives its name and number, while an empty list
            // gives no name and the not-a-member text.
            foreach (var (permissions, name) in new[] { ("{\"FullName\":\"Ann Reader\",\"Urn\":\"M-1001\"}", "Ann Reader"), ("", null) })
            {
                var user = repository.GetCurrentUser();
                user.PermissionList = permissions;
                repository.SaveUserInfo(user);
                var vm = Menu<BeltaTixMemberCardPageViewModel>(app, "Member card");
                // Only labels that are visible and whose parent view is visible count as shown,
                // since the page holds the labels of both states and hides one of them.
                var shown = All(app.Shown).OfType<Label>().Where(l => l.IsVisible && ((View)l.Parent).IsVisible).Select(l => l.Text).ToList();
                Assert.Equal(name, vm.Name);
                Assert.Equal(name == null, shown.Contains("No membership card is held for this account."));
                Assert.Equal(name != null, shown.Contains("Membership number M-1001"));
                Close(app, "Close");
            }
        }

        [Fact]
        public void Rate_app_records_the_rating_or_the_decline_and_closes()
        {
            using var app = Started();
            var repository = app.Resolve<Repository>();
            // Each button must store its own settings key, and the popup must be gone afterwards.
            foreach (var (button, key) in new[] { ("Rate the app", MXConstants.RATE_APP_SUCCESS), ("Not now", MXConstants.RATE_APP_DECLINED) })
            {
                Menu<RateAppPopupPageViewModel>(app, "Rate the app");
                Close(app, button);
                Assert.True(app.RunUntil(() => repository.GetSettingsForKey(key) != null));
                Assert.Empty(PopupNavigation.Instance.PopupStack);
            }
        }
    }
}
