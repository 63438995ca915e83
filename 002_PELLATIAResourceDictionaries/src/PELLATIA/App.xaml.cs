/*
 * Bootstraps the Prism application: RegisterTypes fills the container with shared singletons and
 * named navigation routes, then OnInitialized navigates to the initial data loading page.
 * ContentManager and UserDataManager are built lazily from the same container singletons, so they
 * share one Repository and error log. On start and on resume the app checks the stored user's
 * authorization and refreshes content. OnStart also schedules a repeating 20-second timer that
 * syncs user data whenever the network is available.
 */
using System;
using BRINOFEN.Base;
using BRINOFEN.Base.Services;
using BRINOFEN.Base.Services.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.Events;
using BRINOFEN.Base.Services.UserData;

namespace PELLATIA
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Passes a null platform initializer, so no platform-specific registrations are added.
        /// </summary>
        public App() : this(null) {}
        public App(IPlatformInitializer initializer) : base(initializer) {}

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The tables exist before anything reads them (App.CheckUserStatus, the main area), also on an offline first start.
            MigrationManager.CreateTables();
            // Registered as singletons, so every Resolve<Repository> in this class returns the
            // same instance, and the managers and start-up checks all work on one store.
            containerRegistry.RegisterSingleton<Repository>();
            containerRegistry.RegisterSingleton<InAppPurchaseService>();
            containerRegistry.RegisterSingleton<IErrorLog, ErrorLogService>();
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Template>("Template");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.VideoPlayerPage>("VideoPlayerPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Auxiliary.AudioPlayerPage.AudioPlayerPage>("AudioPlayerPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Web.ExternalWebContentPage>("ExternalWebContentPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Content.ViewReferencePopupPage>("ViewReferencePopupPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Content.ImageGalleryPage>("ImageGalleryPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.MasterDetailRoot.InitialDataLoadingPage>("InitialDataLoadingPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.MasterDetailRoot.MXMasterDetailPage>("MXMasterDetailPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.MasterDetailRoot.BaseNavigationPage>("BaseNavigationPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Content.MasterCarousel>("MasterCarousel");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.SettingsPage>("SettingsPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.ManageLocalDownloads>("ManageLocalDownloads");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.NoConnectionPage>("NoConnectionPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Start>("Start");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Auxiliary.User.EditProfilePage>("EditProfilePage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Auxiliary.User.ChangeCPDYearPage>("ChangeCPDYearPage");
            // The key, not the type name, is what NavigateAsync uses; here "MemberCardPage" maps
            // to BeltaTixMemberCardPage, so renaming a view type must keep its key.
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Auxiliary.MemberCardPages.BeltaTixMemberCardPage>("MemberCardPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Auxiliary.RateAppPopupPage>("RateAppPopupPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Auxiliary.Cpd.CpdOptionsPage>("CpdOptionsPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Auxiliary.Cpd.GenericFormPage>("GenericFormPage");
            // McqPage is paired explicitly with GenericFormPageViewModel, so it shares the form
            // view model rather than getting a view model by naming convention.
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Auxiliary.Cpd.McqPage, BRINOFEN.Base.ViewModels.Auxiliary.Cpd.GenericFormPageViewModel>("McqPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Auxiliary.Cpd.TextEditorPage>("TextEditorPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Auxiliary.Cpd.SelectListPage>("SelectListPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.Auxiliary.LoginPages.PELLATIALoginPage>("LoginPage");
            containerRegistry.RegisterForNavigation<BRINOFEN.Base.Views.GenericInfoPage>("GenericInfoPage");
        }

        /// <summary>
        /// Built on first read, then cached for the app's lifetime.
        /// </summary>
        private ContentManager _contentManager;
        public ContentManager ContentManager
        {
            get
            {
                if (_contentManager == null)
                {
                    // Resolved only on first access, which is after RegisterTypes has filled the
                    // container.
                    var eventAggregator = Container.Resolve<IEventAggregator>();
                    var repo = Container.Resolve<Repository>();
                    var analytics = Container.Resolve<IAnalytics>();
                    var errorLogging = Container.Resolve<IErrorLog>();

                    _contentManager = new ContentManager(repo, eventAggregator, analytics, errorLogging);
                }

                return _contentManager;
            }
        }

        /// <summary>
        /// The sync timer reads this property on each online tick, so the first such tick builds
        /// the manager if nothing else has.
        /// </summary>
        private BaseUserDataManager _userDataManager;
        public BaseUserDataManager UserDataManager
        {
            get
            {
                if (_userDataManager == null)
                {
                    var eventAggregator = Container.Resolve<IEventAggregator>();
                    var repo = Container.Resolve<Repository>();
                    var errorLog = Container.Resolve<IErrorLog>();
                    _userDataManager = new BaseUserDataManager(repo, eventAggregator, errorLog);
                }

                return _userDataManager;
            }
        }

        /// <summary>
        /// Because this is async void, exceptions after the await cannot reach Prism, so the local
        /// try/catch sends them to IErrorLog.
        /// </summary>
        protected override async void OnInitialized()
        {
            // Loads the app's XAML resources before navigation, so the first page can use them.
            InitializeComponent();
            try
            {
                // Prism reports a failed navigation in its result.
                var result = await NavigationService.NavigateAsync("InitialDataLoadingPage");
                if (!result.Success)
                {
                    Container.Resolve<IErrorLog>().LogExceptionToService(result.Exception);
                }
            }
            catch (Exception ex)
            {
                Container.Resolve<IErrorLog>().LogExceptionToService(ex);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            DoAppSpecificOperations(true);
            // Started only here and not in OnResume, so resuming does not add a second timer.
            StartupUserContentSyncService();

            AppCenter.Start("ios={ios-app-secret};android={android-app-secret};", typeof(Analytics), typeof(Crashes));

        }

        protected override void OnResume()
        {
            base.OnResume();
            DoAppSpecificOperations(false);
        }

        void StartupUserContentSyncService()
        {
            // Returning true keeps the timer repeating, so both the offline branch and the sync
            // branch schedule the next tick 20 seconds later.
            Device.StartTimer(new TimeSpan(0, 0, 20), () =>
            {
                // An offline tick skips the sync but keeps the timer alive, so syncing resumes on
                // the first tick after the connection returns.
                if (!NetworkService.CheckNetworkStatus())
                {
                    return true;
                }

                try
                {
                    // Exceptions are swallowed, so the callback still returns true and the timer
                    // keeps running after a failed sync.
                    UserDataManager.SyncUserData();
                }
                catch (Exception)
                {
                    
                }

                return true;
            });
        }

        private void DoAppSpecificOperations(bool isCalledFromStart)
        {
            // Resolved on every start and resume; Repository and IErrorLog are singletons, so
            // these are the same instances the managers hold.
            var eventAggregator = Container.Resolve<IEventAggregator>();
            var contentRepo = Container.Resolve<Repository>();
            var analytics = Container.Resolve<IAnalytics>();
            var errorLog = Container.Resolve<IErrorLog>();

            try
            {
                // CheckUserStatus hands control back here at its first await, so UpdateContent can
                // run before the status check finishes, and exceptions raised after that point do
                // not reach this catch.
                CheckUserStatus(contentRepo, eventAggregator, errorLog);
                UpdateContent(contentRepo);
            }
            catch (Exception)
            {
            }
            finally
            {
                eventAggregator = null;
                contentRepo = null;
            }
        }

        private async void CheckUserStatus(Repository contentRepo, IEventAggregator eventAggregator, IErrorLog errorLog)
        {
            var currentUser = contentRepo.GetCurrentUser();

            if(!NetworkService.CheckNetworkStatus() && currentUser != null)
            {
                // Offline, a user whose last authentication was under a month ago keeps access
                // without a server call; after 40 days the code falls through to the server check
                // even with no network.
                if (currentUser.LastAuthDateTime.AddMonths(1) > DateTime.UtcNow)
                {
                    return;
                }
            }

            // With no stored user there is nothing to check.
            if (currentUser != null)
            {
                var service = new AuthService(contentRepo, eventAggregator, errorLog);
                var status = await service.CheckUserStatus(currentUser.Id, currentUser.UserToken);
                // Only an explicit "INVALID" permission signs the user out; a null status leaves
                // the stored user unchanged.
                if (status != null && status.Permissions.Contains("INVALID"))
                {
                    // Both flags are cleared and written back through the repository, so later
                    // reads of this user see the sign-out.
                    currentUser.IsAuthorized = false;
                    currentUser.IsCurrentUser = false;
                    contentRepo.SaveUserInfo(currentUser);
                }
            }



        }
        private async void UpdateContent(Repository contentRepo)
        {
            if (string.IsNullOrWhiteSpace(contentRepo.GetRootNodeId()))
            {
                return; //no content here. Carry on
            }

            // Reading ContentManager here may build it, which happens only once a root node id
            // exists.
            ContentManager.UpdateContent(true);
        }
    }
}
