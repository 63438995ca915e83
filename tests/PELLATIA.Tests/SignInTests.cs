/*
 * Tests sign-in against the users that the TestApp server serves. OpenLogin walks from the
 * carousel through Settings to the login page, and Enter types a name and password into its first
 * two entries. BrandLogin instead registers a brand's login view model on a bare ContentPage and
 * navigates to it from Settings, so those view models run without pages of their own. Outcomes are
 * read from GenericInfoPage titles and messages and from the Repository's current user.
 */
using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using BRINOFEN.Base;
using BRINOFEN.Base.ViewModels;
using BRINOFEN.Base.ViewModels.Auxiliary.LoginPages;
using BRINOFEN.Base.ViewModels.Web;
using Prism.Ioc;
using Xamarin.Forms;
using Xunit;
using static PELLATIA.Tests.SettingsTests;
using static PELLATIA.Tests.StartTests;

namespace PELLATIA.Tests
{
    public class SignInTests
    {
        const string Reader = "reader@siteworksweekly.example";

        // From the root carousel: menu, Settings, Log in.
        static void OpenLogin(TestApp app)
        {
            MainArea(app);
            Menu<SettingsPageViewModel>(app, "Settings");
            Button(app.Shown, "Log in").SendClicked();
            Open<PELLATIALoginPageViewModel>(app);
        }

        // The credentials go into LoginPage's fields and Login is tapped.
        static void Enter(TestApp app, string name, string password)
        {
            var entries = All(app.Shown).OfType<Entry>().ToList();
            entries[0].Text = name;
            entries[1].Text = password;
            Button(app.Shown, "Login").SendClicked();
        }

        static void SignIn(TestApp app, string name, string password)
        {
            OpenLogin(app);
            Enter(app, name, password);
        }

        // A brand's login view model on a page of its own, opened from Settings.
        static T BrandLogin<T>(TestApp app) where T : class
        {
            ((IContainerRegistry)app.App.Container).RegisterForNavigation<ContentPage, T>(typeof(T).Name);
            MainArea(app);
            // SettingsPage's NavigateCommand goes to the page registered just above under the view
            // model's type name.
            Menu<SettingsPageViewModel>(app, "Settings").NavigateCommand.Execute(typeof(T).Name);
            return Open<T>(app);
        }

        /// <summary>
        /// This waits for an info page with exactly this title; the server-error pages in these
        /// tests have an empty title.
        /// </summary>
        static GenericInfoPageViewModel Info(TestApp app, string title) => Open<GenericInfoPageViewModel>(app, vm => vm.Title == title);

        [Fact]
        public void Good_credentials_save_the_current_authorized_user_and_go_back_to_settings()
        {
            using var app = new TestApp();
            SignIn(app, Reader, "read-2026");

            Open<SettingsPageViewModel>(app);
            var user = app.Resolve<Repository>().GetCurrentUser();
            // The stored id and token are the ones the server returns for this reader.
            Assert.Equal(("8d3f2c1a-reader", true, "tok-reader-1"), (user.Id, user.IsAuthorized, user.UserToken));
            Assert.Contains(Firebase.Analytics.FirebaseAnalytics.Events, e => e.Name == "login");
        }

        [Fact]
        public void Wrong_password_and_then_an_empty_field_each_show_invalid_credentials_and_save_no_user()
        {
            using var app = new TestApp();
            SignIn(app, Reader, "wrong");

            var info = Info(app, "Invalid Credentials");
            Assert.Equal("We could not verify the credentials you have input. Please, try again.", info.Message);
            Button(app.Shown, "Close").SendClicked();
            Open<PELLATIALoginPageViewModel>(app);
            // An empty password must give the same invalid-credentials page as a wrong one.
            Enter(app, Reader, "");
            Info(app, "Invalid Credentials");
            Assert.Null(app.Resolve<Repository>().GetCurrentUser());
        }

        [Fact]
        public void A_lapsed_subscription_shows_invalid_subscription_whose_action_opens_the_support_page()
        {
            using var app = new TestApp();
            SignIn(app, "lapsed@siteworksweekly.example", "lapsed-2026");

            Info(app, "Invalid subscription");
            Button(app.Shown, "PELLATIA Support").SendClicked();
            var web = Open<ExternalWebContentPageViewModel>(app);
            Assert.Equal("https://www.siteworksweekly.example/contact-us/", web.SourceUrl);
            Assert.Null(app.Resolve<Repository>().GetCurrentUser());
        }

        [Fact]
        public void Without_the_server_login_shows_that_it_could_not_be_reached()
        {
            using var app = new TestApp();
            OpenLogin(app);
            app.StopCms();
            Enter(app, Reader, "read-2026");

            // The CMS is stopped only after the login page has opened, so only the login call
            // itself fails.
            Assert.StartsWith("We could not reach the server", Info(app, "").Message);
        }

        [Fact]
        public void Purchase_subscription_with_the_store_unpaid_creates_no_user_and_shows_the_error_page()
        {
            using var app = new TestApp();
            OpenLogin(app);

            Button(app.Shown, "Purchase subscription").SendClicked();
            // With no purchase made in the store, the same server-unreachable message appears, and
            // no user is saved.
            Assert.StartsWith("We could not reach the server", Info(app, "").Message);
            Assert.Null(app.Resolve<Repository>().GetCurrentUser());
        }

        [Fact]
        public void A_revoked_token_signs_the_user_out_on_the_next_resume_but_not_while_offline_within_a_month()
        {
            using var app = new TestApp();
            SignIn(app, Reader, "read-2026");
            var repository = app.Resolve<Repository>();
            Assert.True(app.RunUntil(() => repository.GetCurrentUser() != null));
            var users = Path.Combine(app.DataDir, "users.json");
            // Changing the reader's token in users.json means the token stored on the device no
            // longer matches the server.
            File.WriteAllText(users, File.ReadAllText(users).Replace("tok-reader-1", "tok-reader-2"));

            // While offline, resuming must not sign the user out; RunUntil returning false after 2
            // means the user was still there.
            Host.Offline = true;
            Host.Resume();
            Assert.False(app.RunUntil(() => repository.GetCurrentUser() == null, 2));
            Host.Offline = false;
            // Back online, resuming must remove the current user, while the record stays with
            // IsAuthorized false.
            Host.Resume();
            Assert.True(app.RunUntil(() => repository.GetCurrentUser() == null));
            Assert.False(repository.GetUserForUserId("8d3f2c1a-reader").IsAuthorized);
        }

        [Fact]
        public void A_brand_login_view_model_checks_its_fields_then_signs_in_through_the_same_service()
        {
            using var app = new TestApp();
            var login = BrandLogin<GARRALINLoginPageViewModel>(app);

            // With only the first credential filled, the view model refuses with Empty Fields; the
            // sign-in below then succeeds despite the leading and trailing spaces.
            login.CredentialOne = " " + Reader;
            login.Login.Execute(null);
            Assert.Equal("Please fill in both fields in order to login.", Info(app, "Empty Fields").Message);
            Button(app.Shown, "Close").SendClicked();
            Open<GARRALINLoginPageViewModel>(app).CredentialTwo = "read-2026 ";
            login.Login.Execute(null);
            Open<SettingsPageViewModel>(app);
            // This brand's login stores the permission list that the sign-in service returns for
            // the reader.
            Assert.Equal("PELLATIA", app.Resolve<Repository>().GetCurrentUser().PermissionList);
        }

        [Fact]
        public void The_SI_login_stores_the_token_of_a_new_user()
        {
            using var app = new TestApp();
            var login = BrandLogin<SILoginPageViewModel>(app);
            (login.CredentialOne, login.CredentialTwo) = (Reader, "read-2026");
            login.Login.Execute(null);
            Open<SettingsPageViewModel>(app);
            Assert.Equal("tok-reader-1", app.Resolve<Repository>().GetCurrentUser().UserToken);
        }

        [Fact]
        public void The_TalraRen_login_ignores_a_page_without_its_secret()
        {
            using var app = new TestApp();
            // A page body without the validation secret must leave no user saved.
            BrandLogin<TalraRenLoginPageViewModel>(app).CheckUserValidationSecret("<html><body>Session: signed out</body></html>");
            Assert.Null(app.Resolve<Repository>().GetCurrentUser());
        }
    }
}
