/*
 * Backs the settings screen. The constructor creates each command, reads the saved text size from
 * Application.Current.Properties and feature flags from the application Resources, and marks the
 * user as logged out unless the repository holds an authorized current user. It then pushes an
 * analytics event for the page opening. A text size change updates the four selection flags, the
 * stored property and the repository, and then asks the carousel to reload. Restoring a
 * subscription turns an active store purchase into an AuthResponse, saves it as the current user
 * through SaveNewUserData and goes back. The other commands log out, open the login page, check
 * for content updates or reset the database after a confirmation.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Messages;
using BRINOFEN.Base.Models.Analytic;
using BRINOFEN.Base.Models.Auth;
using BRINOFEN.Base.Models.Interfaces;
using BRINOFEN.Base.Models.Profile;
using BRINOFEN.Base.Services;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Plugin.InAppBilling;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels
{
    public class SettingsPageViewModel : BaseViewModel
    {
        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// Starts as true, and only the constructor clears it, when GetCurrentUser returns null or
        /// a user who is not authorized.
        /// </summary>
        private bool _isUserLoggedIn = true;

        public bool IsUserLoggedIn
        {
            get { return _isUserLoggedIn; }
            set { SetProperty(ref _isUserLoggedIn, value); }
        }

        private bool _supportInAppPurchases;

        public bool SupportInAppPurchases
        {
            get { return _supportInAppPurchases; }
            set { SetProperty(ref _supportInAppPurchases, value); }
        }
        
        private int _dbVersion;

        public int DBVersion
        {
            get { return _dbVersion; }
            set { SetProperty(ref _dbVersion, value); }
        }        
        
        private int _articlesCount;

        public int ArticlesCount
        {
            get { return _articlesCount; }
            set { SetProperty(ref _articlesCount, value); }
        }
        
        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }


        public const string PAGE_NAME = "SettingsPage";

        private string _appVersion;

        public string AppVersion
        {
            get { return _appVersion; }
            set { SetProperty(ref _appVersion, value); }
        }

        #region Commands

        public DelegateCommand CheckForUpdate { get; set; }
        public DelegateCommand ClosePage { get; set; }
        public DelegateCommand ManageDownloadsClicked { get; set; }
        public DelegateCommand Logout { get; set; }
        public DelegateCommand Login { get; set; }
        public DelegateCommand RestoreSubscription { get; set; }
        public DelegateCommand ResetApp { get; set; }


        /// <summary>
        /// Takes a text size preset string, and SetSelectedTextSizeUI matches it against exactly
        /// four values: "font-regular", "font-medium", "font-large" and "font-extra-large".
        /// </summary>
        public DelegateCommand<string> ChangeTextSize { get; set; }

        #endregion

        private bool _isSmallSelected;

        public bool IsSmallSelected
        {
            get => _isSmallSelected;
            set => SetProperty(ref _isSmallSelected, value);
        }

        private bool _isMediumSelected;

        public bool IsMediumSelected
        {
            get => _isMediumSelected;
            set => SetProperty(ref _isMediumSelected, value);
        }

        private bool _isLargeSelected;

        public bool IsLargeSelected
        {
            get => _isLargeSelected;
            set => SetProperty(ref _isLargeSelected, value);
        }

        private bool _canManageDownloads;
        #region NewDesign

        public bool CanManageDownloads
        {
            get => _canManageDownloads;
            set => SetProperty(ref _canManageDownloads, value);
        }

        private bool _isExtraLargeSelected;

        public bool IsExtraLargeSelected
        {
            get { return _isExtraLargeSelected; }
            set { SetProperty(ref _isExtraLargeSelected, value); }
        }

        private bool _appContentIsUpdated;

        public bool AppContentIsUpdated
        {
            get { return _appContentIsUpdated; }
            set { SetProperty(ref _appContentIsUpdated, value); }
        }

        private string _contentUpdateMessage;

        public string ContentUpdateMessage
        {
            get { return _contentUpdateMessage; }
            set { SetProperty(ref _contentUpdateMessage, value); }
        }

        #endregion
        private readonly Repository _contentRepository;
        private readonly IAnalytics _analytics;
        private readonly IErrorLog _errorLog;
        private readonly IAppVersionProvider appVersionProvider;
        private readonly INetworkService networkService;
        private readonly InAppPurchaseService _inAppPurchaseService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPageDialogService _dialogService;

        public SettingsPageViewModel(INavigationService navigationService,
                                    IEventAggregator eventAggregator,
                                     Repository contentRepository,
                                     IAnalytics analytics,
                                    IAppVersionProvider appVersionProvider,
                                    INetworkService networkService,
                                    InAppPurchaseService inAppPurchaseService,
                                     IErrorLog errorLog,
                                    IPageDialogService dialogService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _inAppPurchaseService = inAppPurchaseService;
            _errorLog = errorLog;
            _contentRepository = contentRepository;
            _analytics = analytics;
            this.appVersionProvider = appVersionProvider;
            this.networkService = networkService;
            _dialogService = dialogService;
            ChangeTextSize = new DelegateCommand<string>(DoChangeTextSize);
            CheckForUpdate = new DelegateCommand(DoCheckForUpdate);
            ManageDownloadsClicked = new DelegateCommand(OpenManageDownloads);
            ClosePage = new DelegateCommand(DoClosePage);
            Logout = new DelegateCommand(DoLogout);
            Login = new DelegateCommand(DoLogin);
            RestoreSubscription = new DelegateCommand(DoRestoreSubscription);
            ResetApp = new DelegateCommand(DoResetApp);
            // Application.Current.Properties must already hold a "TextSize" string, and the
            // Resources dictionary must hold both boolean flags. The dictionary indexers throw
            // when a key is absent, and the casts throw when a value has the wrong type.
            SetSelectedTextSizeUI((string)Application.Current.Properties["TextSize"]);
            CanManageDownloads = (bool) Application.Current.Resources["CanManageDownloads"];
            SupportInAppPurchases = (bool)Application.Current.Resources["SupportInAppPurchases"];

            // A null user and a user with IsAuthorized false are treated the same way, so either
            // one shows the logged-out state.
            var user = _contentRepository.GetCurrentUser();
            if (user == null || !user.IsAuthorized)
            {
                IsUserLoggedIn = false;
            }

            Title = "Settings";
            // The analytics event is pushed on every construction, and it carries whatever id the
            // repository reports for the current user at that moment.
            PushEvent();
            GetAppInfo();
        }

        private async void OpenManageDownloads()
        {
            await _navigationService.NavigateAsync("ManageLocalDownloads");
        }

        private void GetAppInfo()
        {
            AppVersion = appVersionProvider.AppVersion;
        }

        /// <summary>
        /// Each flag is set by exact, case-sensitive string comparison, so at most one flag becomes
        /// true. For example, "font-large" sets only IsLargeSelected, while null or an unknown
        /// value clears all four flags.
        /// </summary>
        private void SetSelectedTextSizeUI(string size)
        {
            this.IsSmallSelected = string.Equals(size, "font-regular");
            this.IsMediumSelected = string.Equals(size, "font-medium");
            this.IsLargeSelected = string.Equals(size, "font-large");
            this.IsExtraLargeSelected = string.Equals(size, "font-extra-large");    
        }


        /// <summary>
        /// Runs in this order: the selection flags, the in-memory property, persistence through the
        /// repository, and then a ReloadCarouselContentEvent published with false. Subscribers
        /// therefore reload only after the new size has been stored.
        /// </summary>
        private void DoChangeTextSize(string size)
        {        
            SetSelectedTextSizeUI(size);

            Application.Current.Properties["TextSize"] = size;

            _contentRepository.SetTextSizePreset(size);
            _eventAggregator.GetEvent<ReloadCarouselContentEvent>().Publish(false);
        }

        private async void DoCheckForUpdate()
        {
            // When there is no connection, the method only sets the message and returns, so
            // IsLoading and AppContentIsUpdated keep their previous values.
            if(!networkService.IsConnected()) {
                ContentUpdateMessage = "Please connect to the internet";
                return;
            }

            IsLoading = true;
            var manager = new ContentManager(_contentRepository, _eventAggregator, _analytics, _errorLog);

            // The application resource flag is passed straight to UpdateContent. Its boolean
            // result picks the message: true gives "All content is up to date", and false gives
            // the failure text.
            var shouldCheckForNewContentOnUpdate = (bool)Application.Current.Resources["ShouldCheckForNewContentOnUpdate"];
            var updated = await manager.UpdateContent(shouldCheckForNewContentOnUpdate);

            IsLoading = false;

            AppContentIsUpdated = updated;

            if(AppContentIsUpdated) {
                ContentUpdateMessage = "All content is up to date";
            } else {
                ContentUpdateMessage = "We couldn't update the content.";
            }

            AppContentIsUpdated = updated;
        }

        /// <summary>
        /// Clears both IsAuthorized and IsCurrentUser and saves the user, so the constructor's
        /// check reads the user as logged out next time. The page goes back even when no user
        /// exists.
        /// </summary>
        private async void DoLogout()
        {
            var user = _contentRepository.GetCurrentUser();
            if (user != null)
            {
                user.IsAuthorized = false;
                user.IsCurrentUser = false;
                _contentRepository.SaveUserInfo(user);
            }
            await _navigationService.GoBackAsync();
        }

        private async void DoLogin()
        {
            // The "IsLoginPageOpen" flag is set before the navigation is awaited, so a second tap
            // while the login page is opening returns early and does not push a duplicate page.
            if (Application.Current.Properties.ContainsKey("IsLoginPageOpen") &&
                (bool)Application.Current.Properties["IsLoginPageOpen"])
            {
                return;
            }

            Application.Current.Properties["IsLoginPageOpen"] = true;
            await _navigationService.NavigateAsync("LoginPage");
        }

        private async void DoRestoreSubscription()
        {
            // A null result means there is no active purchase to restore. In that case the command
            // ends silently, without a message or navigation.
            var inAppPurchase = await _inAppPurchaseService.WasItemPurchasedAndStillActive();
            if (inAppPurchase != null)
            {
                RestoreUserPurchaseAndLogin(inAppPurchase);
            }
        }

        private async void DoResetApp()
        {
            // ConfirmEvent returns false when the dialog throws, so a failed dialog is treated
            // like Cancel and the database is left untouched.
            var answer = await ConfirmEvent("Warning!", (string)Application.Current.Resources["ResetAppWarningMessage"], "Reset app", "Cancel");
            if (answer)
            {
                // On confirmation, the settings page is popped first, then the database is reset,
                // and then the initial loading page is opened.
                await _navigationService.GoBackAsync();
                _contentRepository.ResetAppDatabase();
                await _navigationService.NavigateAsync("InitialDataLoadingPage");
            }
        }

        /// <summary>
        /// Builds a login response from the purchase. The user id is a fresh GUID-based id, the
        /// purchase token serves as the user token, and Status 1 later makes the saved user
        /// authorized.
        /// </summary>
        private void RestoreUserPurchaseAndLogin(InAppBillingPurchase inAppPurchase)
        {
            AuthResponse userResponse = new AuthResponse()
            {
                UserId = $"inapp-purchase-user-{Guid.NewGuid().ToString()}",
                LoginType = "InAppPurchse",
                Name = $"InApp Purchase {inAppPurchase.ProductId}",
                UserToken = inAppPurchase.PurchaseToken,
                Status = 1
            };

            // If the repository already holds a user for this purchase token, that user's Id
            // replaces the generated one. Restoring the same purchase twice then keeps one user id
            // instead of creating a new one each time.
            var user = _contentRepository.GetInAppPurchaseUser(inAppPurchase.PurchaseToken);
            if (user != null)
            {
                userResponse.UserId = user.Id;
            }

            OnSuccess(userResponse);
        }        
        
        private async void OnSuccess(AuthResponse result)
        {
            SaveNewUserData(result);
        }

        private async void SaveNewUserData(AuthResponse result)
        {
            // An empty or null UserId opens GenericInfoPage with an invalid-credentials message.
            // Primary and secondary actions are added only when the matching boolean resource is
            // true, with their titles and parameters also read from Resources.
            if (string.IsNullOrEmpty(result.UserId))
            {
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("key_message", "We could not verify the credentials you have input. Please, try again.");
                parameters.Add("key_title", "Invalid Credentials");
                if ((bool)Application.Current.Resources["HasPrimaryAction"])
                {
                    parameters.Add("HasPrimaryAction", true);
                    parameters.Add("PrimaryActionTitle", (string)Application.Current.Resources["PrimaryActionTitle"]);
                    parameters.Add("PrimaryActionParameter", (string)Application.Current.Resources["PrimaryActionParameter"]);
                }
                if ((bool)Application.Current.Resources["HasSecondaryAction"])
                {
                    parameters.Add("HasSecondaryAction", true);
                    parameters.Add("SecondaryActionTitle", (string)Application.Current.Resources["SecondaryActionTitle"]);
                    parameters.Add("SecondaryActionParameter", (string)Application.Current.Resources["SecondaryActionParameter"]);
                }

                await _navigationService.NavigateAsync("GenericInfoPage", parameters);
                return;
            }

            // IsAuthorized is true only when Status equals 1. LastAuth is the current UTC time
            // written as text with seven fractional-second digits.
            AppUser appUser = new AppUser
            {
                Id = result.UserId,
                IsAuthorized = result.Status == 1,
                IsCurrentUser = true,
                LastAuth = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"),
                LoginType = result.LoginType
            };

            _contentRepository.SaveUserInfo(appUser);

            // Called after SaveUserInfo, so GetCurrentUserId is queried only once the new user,
            // marked IsCurrentUser, has been stored.
            PushTypeEvent(result.LoginType);

            await _navigationService.GoBackAsync();
        }

        private void PushTypeEvent(string loginType)
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            analyticsEvent.Key = "login";
            analyticsEvent.Value = loginType;
            analyticsEvent.UserInfoKey = "user_authentication_id";
            analyticsEvent.UserInfoValue = _contentRepository.GetCurrentUserId();

            _analytics.PushLoginEvent(analyticsEvent);
        }

        private async void DoClosePage()
        {
            await _navigationService.GoBackAsync();
        }

        private void PushEvent()
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            analyticsEvent.Key = "opened_page";
            analyticsEvent.Value = "opened_page_settings";
            analyticsEvent.UserInfoKey = "user_authentication_id";
            analyticsEvent.UserInfoValue = _contentRepository.GetCurrentUserId();

            _analytics.PushNavigationEvent(analyticsEvent);
        }        
        
        /// <summary>
        /// Returns true only when the user picks the yes button. Any exception from the dialog is
        /// posted to the error log with the repository, and the method returns false, so callers
        /// treat the failure as a cancel.
        /// </summary>
        private async Task<bool> ConfirmEvent(string header, string title, string yesWord, string noWord)
        {
            try
            {
                return await _dialogService.DisplayAlertAsync(header, title, yesWord, noWord);
            }
            catch (Exception ex)
            {
                await _errorLog.PostErrorMessage(_contentRepository, ex.Message, ex.StackTrace);
                return false;
            }
        }
    }
}
