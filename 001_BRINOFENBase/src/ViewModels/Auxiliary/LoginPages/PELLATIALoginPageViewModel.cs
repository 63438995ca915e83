/*
 * Runs a login screen where the user signs in either with two typed credentials or by buying or
 * restoring an in-app subscription. Credential logins go through AuthService. Purchase and restore
 * paths build an AuthResponse locally. Both kinds of result are handed to the base class's
 * OnSuccess. SaveNewUserData, the base hook overridden here, either stores an accepted response as
 * the current AppUser or sends a rejected one to GenericInfoPage. Each outcome is reported to
 * analytics, and the constructor starts a background purchase check that can relabel the purchase
 * button.
 */
using System;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Models.Analytic;
using BRINOFEN.Base.Models.Auth;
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

namespace BRINOFEN.Base.ViewModels.Auxiliary.LoginPages
{
    public class PELLATIALoginPageViewModel : BaseLoginPageViewModel
    {
        /// <summary>
        /// Kept in public fields and also passed to the base constructor; the analytics helpers
        /// below read the current user id from this repository.
        /// </summary>
        public readonly Repository _contentRepository;
        public readonly IEventAggregator _eventAggregator;
        private readonly InAppPurchaseService _inAppPurchaseService;
        private readonly IPageDialogService _dialogService;
        private readonly IErrorLog _errorLog;
        private readonly IAnalytics _analytics;
        /// <summary>
        /// Commands bound by the page; each is wired in the constructor to one private handler.
        /// </summary>
        public DelegateCommand Login { get; set; }
        public DelegateCommand PurchaseSubscription { get; set; }
        public DelegateCommand RestoreSubscription { get; set; }
        public DelegateCommand<string> OnSupportClicked { get; set; }
        public DelegateCommand ClosePage { get; set; }
        /// <summary>
        /// Fixed values set in the constructor: this screen always reports itself as a phone
        /// layout.
        /// </summary>
        public bool IsMobile { get; set; }
        public bool IsTablet { get; set; }
        public string ContactUsUrl { get; set; }
        public string TermsUrl { get; set; }
        public string PrivacyPolicyUrl { get; set; }

        /// <summary>
        /// Starts true so the second credential field is masked by default.
        /// </summary>
        private bool _secondFieldIsPassword = true;

        public bool SecondFieldIsPassword
        {
            get { return _secondFieldIsPassword; }
            set { SetProperty(ref _secondFieldIsPassword, value); }
        }

        private string _credentialOne;

        public string CredentialOne
        {
            get => _credentialOne;
            set => SetProperty(ref _credentialOne, value);
        }

        private string _credentialTwo;

        public string CredentialTwo
        {
            get => _credentialTwo;
            set => SetProperty(ref _credentialTwo, value);
        }

        private string _loginButtonText = "Login";

        public string LoginButtonText
        {
            get => _loginButtonText;
            set => SetProperty(ref _loginButtonText, value);
        }

        private string _purchaseButtonText = "Purchase subscription";

        public string PurchaseButtonText
        {
            get => _purchaseButtonText;
            set => SetProperty(ref _purchaseButtonText, value);
        }

        private Color _loginColor;

        public Color LoginColor
        {
            get => _loginColor;
            set => SetProperty(ref _loginColor, value);
        }

        /// <summary>
        /// Only ever set to false in this class, by CheckPurchase when an active purchase exists.
        /// </summary>
        private bool isRestorePurchaseVisible;

        public bool IsRestorePurchaseVisible
        {
            get => isRestorePurchaseVisible;
            set => SetProperty(ref isRestorePurchaseVisible, value);
        }

        /// <summary>
        /// Cleared while a credential login request is running so the button cannot start a second
        /// one.
        /// </summary>
        private bool _loginIsEnabled = true;
        public bool LoginIsEnabled
        {
            get => _loginIsEnabled;
            set => SetProperty(ref _loginIsEnabled, value);
        }

        /// <summary>
        /// Read from app resources in the constructor; nothing else in this class uses it.
        /// </summary>
        private string _currentPublicationMemberTypeName;

        /// <summary>
        /// Every resource lookup here needs the key to exist; the unboxing cast to Color needs a
        /// Color value, and the string casts need strings or null.
        /// </summary>
        public PELLATIALoginPageViewModel(
            INavigationService navigationService,
            Repository contentRepository,
            IEventAggregator eventAggregator,
            InAppPurchaseService inAppPurchaseService,
            IPageDialogService dialogService,
            INetworkService networkService,
            IAnalytics analytics,
            Services.Interfaces.IErrorLog errorLog) : base(navigationService, contentRepository, eventAggregator, analytics, networkService,dialogService,errorLog)
        {
            _contentRepository = contentRepository;
            _eventAggregator = eventAggregator;
            _inAppPurchaseService = inAppPurchaseService;
            _dialogService = dialogService;
            _analytics = analytics;
            _errorLog = errorLog;

            _currentPublicationMemberTypeName = (string)Application.Current.Resources["currentPublicationMemberTypeName"];

            // Sets the normal button colour; DoLogin swaps it for the pale variant while a request
            // runs and restores it afterwards.
            LoginColor = (Color)Application.Current.Resources["baseAppColor"];
            
            #region delegate
            Login = new DelegateCommand(DoLogin);
            PurchaseSubscription = new DelegateCommand(DoPurchaseSubscription);
            RestoreSubscription = new DelegateCommand(DoRestoreSubscription);
            OnSupportClicked = new DelegateCommand<string>(DoSupportClicked);
            ClosePage = new DelegateCommand(DoClosePage);
            #endregion

            // Plain auto-properties with no change notification, so the page sees only the values
            // set here.
            IsMobile = true;
            IsTablet = false;
            ContactUsUrl = (string)Application.Current.Resources["contactSupportLink"];
            TermsUrl = (string)Application.Current.Resources["termsLink"];
            PrivacyPolicyUrl = (string)Application.Current.Resources["privayPolicytLink"];
            // Fire-and-forget: the constructor returns at the first await, and the purchase check
            // updates bound properties later.
            CheckPurchase();
        }

        /// <summary>
        /// Goes back without awaiting and publishes index 0 on the carousel event right away, so
        /// subscribers see it while the back navigation may still be running.
        /// </summary>
        private void DoClosePage()
        {
            _navigationService.GoBackAsync();
            _eventAggregator.GetEvent<SetCarouselPositionByIndexEvent>().Publish(0);
        }

        /// <summary>
        /// Looks up a purchase the service reports as still active. If one exists, it hides the
        /// restore option and relabels the purchase button, whose handler restores that purchase
        /// instead of buying again.
        /// </summary>
        private async void CheckPurchase()
        {
            var purchasedItem = await _inAppPurchaseService.WasItemPurchasedAndStillActive();

            if (purchasedItem != null)
            {
                IsRestorePurchaseVisible = false;
                PurchaseButtonText = "Restore subscription";
            }          
        }

        /// <summary>
        /// Locks the button and shows progress, awaits the credential check, and then restores the
        /// button text and colour. A null response counts as a failed request and leads to the
        /// connection-error page.
        /// </summary>
        private async void DoLogin()
        {
            LoginIsEnabled = false;
            LoginButtonText = "Logging in...";
            LoginColor = (Color)Application.Current.Resources["baseAppColorPale"];

            var authService = new AuthService(_contentRepository, _eventAggregator, _navigationService,_dialogService,_errorLog);
            var authResponse = await authService.AuthenticateAndAuthorizeUser(CredentialOne, CredentialTwo);
            // OnSuccess and OnError are not awaited, so the button is re-enabled as soon as they
            // return.
            if (authResponse != null)
            { 
                OnSuccess(authResponse);
            }
            else
            {
                OnError(string.Empty);
            }

            LoginIsEnabled = true;
            LoginButtonText = "Login";
            LoginColor = (Color)Application.Current.Resources["baseAppColor"];
        }

        /// <summary>
        /// Handles the support link in three ways. With no network, it shows an alert and stops. If
        /// the ShouldOpenSupportLink resource flag is set, it opens the passed url in
        /// ExternalWebContentPage. Otherwise it composes an email whose body is the device-info
        /// footer.
        /// </summary>
        private async void DoSupportClicked(string url)
        {
            if (!NetworkService.CheckNetworkStatus())
            {
                await _dialogService.DisplayAlertAsync("Alert", (string)Application.Current.Resources["noConnectionMessage"], "OK");
                return;
            }
            if ((bool)Application.Current.Resources["ShouldOpenSupportLink"])
            {
                var navigationParameters = new NavigationParameters { { "url", url } };
                await _navigationService.NavigateAsync("ExternalWebContentPage", navigationParameters);
                return;
            }

            var body = BuildSupportEmailFooter();

            // On iOS the email goes through the platform IEmailService with the subject and
            // recipient from resources; on other platforms a mail URI is opened.
            if (Device.RuntimePlatform == "iOS")
            {
                var emailSender = DependencyService.Get<IEmailService>();
                emailSender.SendEmail(body, (string)Application.Current.Resources["supportEmailSubject"], new[]
                {
                    (string) Application.Current.Resources["supportEmail"]
                });
            }
            else
            {
                // The supportEmail resource must hold an absolute URI, such as one with a mailto:
                // scheme, with "?body=" and the footer appended; otherwise the Uri constructor
                // throws.
                Device.OpenUri(new Uri(string.Format($@"{Application.Current.Resources["supportEmail"]}?body={body}")));
            }
        }

        /// <summary>
        /// Buys a subscription only when no active purchase exists; with an active purchase, it
        /// logs in with that purchase instead of charging again.
        /// </summary>
        private async void DoPurchaseSubscription()
        {
            var purchasedItem = await _inAppPurchaseService.WasItemPurchasedAndStillActive();

            if (purchasedItem == null)
            {
                var inAppPurchase = await _inAppPurchaseService.MakePurchase();
                if (inAppPurchase != null)
                {
                    var profilePurchase = CreateInAppPurchaseUser(inAppPurchase);
                    OnSuccess(profilePurchase);
                }
                else
                {
                    // OnError itself already pushes an unsuccessful login event, so this path
                    // records two of them.
                    OnError("");
                    PushEvent(false);
                }
            }
            else
            {
                RestoreUserPurchaseAndLogin(purchasedItem);
            }
        }

        /// <summary>
        /// Does nothing when the service finds no active purchase, so the user gets no feedback in
        /// that case.
        /// </summary>
        private async void DoRestoreSubscription()
        {
            var purchasedItem = await _inAppPurchaseService.WasItemPurchasedAndStillActive();

            if (purchasedItem != null)
            {
                RestoreUserPurchaseAndLogin(purchasedItem);
            }
        }

        private void RestoreUserPurchaseAndLogin(InAppBillingPurchase inAppPurchase)
        {
            var profilePurchase = CreateInAppPurchaseUser(inAppPurchase);
            OnSuccess(profilePurchase);
        }

        /// <summary>
        /// Builds a login response from a store purchase instead of from the server. For example,
        /// product "monthly" gives Name "InApp Purchase monthly", UserId "inapp-purchase-user-"
        /// plus a fresh GUID, and the purchase token as UserToken.
        /// </summary>
        private AuthResponse CreateInAppPurchaseUser(InAppBillingPurchase inAppPurchase)
        {
            // SaveNewUserData lets this response through only if this value equals
            // Models.UserStatus.Active.
            const int userActiveStatus = 1;
            const string inAppPurchaseLoginType = "InAppPurchse";

            // Each call makes a new GUID, so restoring the same purchase twice stores two
            // different user ids.
            return new AuthResponse
            {
                UserId = $"inapp-purchase-user-{Guid.NewGuid().ToString()}",
                LoginType = inAppPurchaseLoginType,
                Name = $"InApp Purchase {inAppPurchase.ProductId}",
                UserToken = inAppPurchase.PurchaseToken,
                Status = userActiveStatus
            };
        }

        /// <summary>
        /// Ignores its argument and always shows the same connection message with an empty title;
        /// the navigation is not awaited.
        /// </summary>
        private void OnError(string error)
        {
            PushEvent(false);
            var navigationParameters = new NavigationParameters { { "key_message", "We could not reach the server to check your account. Please check your connection or try again later." }, { "key_title", "" } };
            _navigationService.NavigateAsync("GenericInfoPage", navigationParameters);
        }

        /// <summary>
        /// Sorts an auth response into one of three outcomes. An empty UserId leads to an
        /// invalid-credentials page. A status other than Active leads to an invalid-subscription
        /// page. Anything else is stored as the current user, reported to analytics, and followed
        /// by a back navigation.
        /// </summary>
        public override async void SaveNewUserData(AuthResponse authResponse, UserStatusResponse userStatus)
        {
            if (string.IsNullOrEmpty(authResponse.UserId))
            {
                var navigationParameters = new NavigationParameters { { "key_message", "We could not verify the credentials you have input. Please, try again." },{ "key_title", "Invalid Credentials" } };
                // The primary and secondary action entries are added only when their resource
                // flags are true, and each flag must be a bool resource for the cast to work.
                if ((bool)Application.Current.Resources["HasPrimaryAction"])
                {
                    navigationParameters.Add("HasPrimaryAction",true);
                    navigationParameters.Add("PrimaryActionTitle", (string)Application.Current.Resources["PrimaryActionTitle"]);
                    navigationParameters.Add("PrimaryActionParameter", (string)Application.Current.Resources["PrimaryActionParameter"]);
                }
                if ((bool)Application.Current.Resources["HasSecondaryAction"])
                {
                    navigationParameters.Add("HasSecondaryAction", true);
                    navigationParameters.Add("SecondaryActionTitle", (string)Application.Current.Resources["SecondaryActionTitle"]);
                    navigationParameters.Add("SecondaryActionParameter", (string)Application.Current.Resources["SecondaryActionParameter"]);
                }
                PushEvent(false);
                await _navigationService.NavigateAsync("GenericInfoPage", navigationParameters);
                return;
            }
            // GenericInfoPage gets a support action here whatever the flags say, with the contact
            // link from resources as its parameter.
            if (authResponse.Status != (int)Models.UserStatus.Active)
            {
                var navigationParameters = new NavigationParameters { { "key_message", "We can't find an active subscription for these login details. Please contact: " }, { "key_title", "Invalid subscription" } };
                navigationParameters.Add("HasPrimaryAction", true);
                navigationParameters.Add("PrimaryActionTitle", "PELLATIA Support");
                navigationParameters.Add("PrimaryActionParameter", (string)Application.Current.Resources["contactSupportLink"]);
                PushEvent(false);
                await _navigationService.NavigateAsync("GenericInfoPage", navigationParameters);
                return;
            }
            // The inactive case has already returned, so IsAuthorized is always true at this
            // point. LastAuth is a UTC timestamp with seven fractional-second digits.
            var user = new AppUser
            {
                Id = authResponse.UserId,
                IsAuthorized = authResponse.Status == (int)Models.UserStatus.Active,
                IsCurrentUser = true,
                LastAuth = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"),
                LoginType = authResponse.LoginType,
                UserToken = authResponse.UserToken
            };
            // The user is saved before the analytics calls, so PushEvent and PushTypeEvent read
            // the current user id only after this save.
            _contentRepository.SaveUserInfo(user);
            SetUserId(user.Id);
            PushUserProperty(user.Id, user.LoginType);
            PushEvent(true);
            PushTypeEvent(authResponse.LoginType);
            await _navigationService.GoBackAsync();
        }

        /*
         * User build PELLATIA footer for email so we can identify the device easier and faster if something goes wrong.
         */
        private string BuildSupportEmailFooter()
        {
            // HTML footer with three placeholders, filled in order with the appName resource, the
            // app version and the device name from platform services.
            var footerPlaceholder =
                "<br />----------------------<br />(Please leave the following information in order to help us assist you)<br />Application: {0} Update ver: {1}<br />Device: {2}";

            var deviceInfoService = DependencyService.Get<IDeviceInfoService>();
            var appVersion = DependencyService.Get<Models.Interfaces.IAppVersionProvider>();
            var deviceName = deviceInfoService.GetDeviceName();

            return string.Format(footerPlaceholder,
                (string)Application.Current.Resources["appName"], appVersion.AppVersion,
                deviceName);
        }

        /// <summary>
        /// Sets the analytics user id; it is called only on a successful save.
        /// </summary>
        private void SetUserId(string id)
        {
            _analytics.SetUserId(id);
        }

        /// <summary>
        /// Sends a "login" event with a success or failure value, tagged with whatever user id the
        /// repository holds at call time; on failures that can be an earlier user's id.
        /// </summary>
        private void PushEvent(bool isSuccessful)
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            analyticsEvent.Key = "login";
            analyticsEvent.Value = isSuccessful ? "successful_login" : "unsuccessful_login";
            analyticsEvent.UserInfoKey = "user_authentication_id";
            analyticsEvent.UserInfoValue = _contentRepository.GetCurrentUserId();

            _analytics.PushLoginEvent(analyticsEvent);
        }

        /// <summary>
        /// Sets only the user_type property; the userId parameter is not used.
        /// </summary>
        private void PushUserProperty(string userId, string userType)
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            analyticsEvent.Key = "user_type";
            analyticsEvent.Value = userType;

            _analytics.SetUserProperty(analyticsEvent);
        }

        /// <summary>
        /// Sends a second "login" event whose value is the login type, for example the in-app
        /// purchase type string for purchase logins.
        /// </summary>
        private void PushTypeEvent(string loginType)
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            analyticsEvent.Key = "login";
            analyticsEvent.Value = loginType;
            analyticsEvent.UserInfoKey = "user_authentication_id";
            analyticsEvent.UserInfoValue = _contentRepository.GetCurrentUserId();

            _analytics.PushLoginEvent(analyticsEvent);
        }
    }
}
