/*
 * Drives a login page with two ways in: typed credentials checked by an AuthService, or an in-app
 * subscription bought or restored through InAppPurchaseService. Both routes turn their result into
 * an AuthResponse and end in SaveNewUserData. That method either shows a GenericInfoPage
 * explaining the failure, or stores an AppUser through the repository, records analytics and
 * navigates back. The constructor reads its URLs and colors from Application.Current.Resources and
 * starts CheckPurchase without awaiting it, so the purchase button may relabel itself after the
 * page appears. The support command opens either a web page or a support email, depending on a
 * resource flag.
 */
using System;
using System.Windows.Input;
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
	public class JALBEREXLoginPageViewModel : BaseViewModel
	{
		// ---------------------------------------
		// Private Variables
		// ---------------------------------------
		public readonly Repository _contentRepository;
		public readonly IEventAggregator _eventAggregator;
		readonly InAppPurchaseService _inAppPurchaseService;
		readonly IPageDialogService _dialogService;
        readonly Services.Interfaces.IErrorLog _errorLog;
        readonly Services.Interfaces.IAnalytics _analytics;

        bool _secondFieldIsPassword = true;

        string _credentialOne;
        string _credentialTwo;
        string _loginButtonText  = "LOGIN";
        string _purchaseButtonText = "PURCHASE SUBSCRIPTION";
        Color _loginColor;

        string _currentPublicationMemberTypeName;
        private bool isRestorePurchaseVisible = true;

        private bool _loginIsEnabled = true;


        /// <summary>
        /// Each Application.Current.Resources lookup in this class uses the indexer, so a missing
        /// key throws. The app's resources must define every key read here, or the view model
        /// cannot be built or the command fails.
        /// </summary>
        public JALBEREXLoginPageViewModel(INavigationService navigationService,
									Repository contentRepository,
									IEventAggregator eventAggregator,
									InAppPurchaseService inAppPurchaseService,
									IPageDialogService dialogService,
                                    Services.Interfaces.IAnalytics analytics,
									Services.Interfaces.IErrorLog errorLog)
			:base(navigationService)
		{
			_contentRepository = contentRepository;
		    _eventAggregator = eventAggregator;
			_inAppPurchaseService = inAppPurchaseService;
			_dialogService = dialogService;
            _analytics = analytics;
            _errorLog = errorLog;

            _currentPublicationMemberTypeName = (string)Application.Current.Resources["currentPublicationMemberTypeName"];

            LoginColor = (Color)Application.Current.Resources["baseAppColor"];

            Login = new DelegateCommand(DoLogin);
			PurchaseSubscription = new DelegateCommand(DoPurchaseSubscription);
			RestoreSubscription = new DelegateCommand(DoRestoreSubscription);
			OnSupportClicked = new DelegateCommand<string>(DoSupportClicked);

			ClosePage = new DelegateCommand(DoClosePage);
            IsMobile = true;
            IsTablet = false;

            ContactUsUrl  = (string)Application.Current.Resources["contactSupportLink"];

            TermsUrl  = (string)Application.Current.Resources["termsLink"];
            PrivacyPolicyUrl = (string)Application.Current.Resources["privayPolicytLink"];

            // CheckPurchase is async void, so the constructor does not see its exceptions, and the
            // check finishes at some later point.
            CheckPurchase();
		}

        #region ---------------- Commands ----------------
        public DelegateCommand Login { get; set; }
        public DelegateCommand PurchaseSubscription { get; set; }
        public DelegateCommand RestoreSubscription { get; set; }
        public DelegateCommand<string> OnSupportClicked { get; set; }
        public DelegateCommand ClosePage { get; set; }
        #endregion

        #region ---------------- Methods -----------------

        private void DoClosePage()
        {
			_navigationService.GoBackAsync();
            // Besides leaving the page, this tells subscribers to move the carousel back to index
            // 0.
            _eventAggregator.GetEvent<SetCarouselPositionByIndexEvent>().Publish(0);
		}

		private async void CheckPurchase()
		{
			var purchase = await _inAppPurchaseService.WasItemPurchasedAndStillActive();
			if (purchase != null)
			{
				// An active purchase exists, so the separate restore button is hidden and the
				// purchase button says restore instead. DoPurchaseSubscription takes the restore
				// path in this case.
				IsRestorePurchaseVisible = false;
				PurchaseButtonText = "RESTORE SUBSCRIPTION";
			}
		}

		private async void DoLogin()
		{
            // Disables the button and shows a pale color while the request runs, so repeated taps
            // cannot start a second login. All three values are put back after the await, whatever
            // the outcome.
            LoginIsEnabled = false;
            LoginButtonText = "LOGGING IN...";
		    LoginColor = (Color)Application.Current.Resources["baseAppColorPale"];

			// A new AuthService is built for each attempt from this view model's own dependencies.
			var authService = new AuthService(_contentRepository, _eventAggregator, _navigationService, _dialogService, _errorLog);

			var response = await authService.AuthenticateAndAuthorizeUser(CredentialOne, CredentialTwo);

			if (response != null)
			{
				// OnSuccess is async void, so the UI reset below can run before the saving and
				// navigation in SaveNewUserData finish.
				OnSuccess(response);
			}
			else
			{
				// A null response is reported with the fixed connection message from OnError. The
				// empty string passed here is not shown.
				OnError(string.Empty);
			}
            
			LoginIsEnabled = true;

            LoginButtonText = "LOGIN";
		    LoginColor = (Color)Application.Current.Resources["baseAppColor"];
		}

		private async void DoSupportClicked(string url)
		{
		    // Every support action needs the network, so an offline device only gets an alert.
		    if (!NetworkService.CheckNetworkStatus())
		    {
                await _dialogService.DisplayAlertAsync("Alert",
												   (string)Application.Current.Resources["noConnectionMessage"],
												   "OK");
                return;
			}

            // When the ShouldOpenSupportLink resource is true, the url argument from the command
            // opens in the in-app web page and no email is built. Otherwise url is ignored.
            if ((bool)Application.Current.Resources["ShouldOpenSupportLink"])
            {
				NavigationParameters parametersExternalWebContentPage = new NavigationParameters { { "url", url } };

				await _navigationService.NavigateAsync("ExternalWebContentPage", parametersExternalWebContentPage);
                return;
            }

			var body = BuildSupportEmailFooter();

			// On iOS the footer is sent as the body through the platform IEmailService. Other
			// platforms open a URI built from the supportEmail resource, with the footer appended
			// as the body query value.
			if (Device.RuntimePlatform == "iOS")
			{
				var mailService = DependencyService.Get<Services.Interfaces.IEmailService>();
				mailService.SendEmail(body, (string)Application.Current.Resources["supportEmailSubject"], new string[] { (string)Application.Current.Resources["supportEmail"] });
			}
			else
			{
				Device.OpenUri(new Uri(string.Format((string)Application.Current.Resources["supportEmail"] + "?body=" + body)));
			}
		}

        private async void DoPurchaseSubscription()
        {
            var purchase = await _inAppPurchaseService.WasItemPurchasedAndStillActive();

            // Buys only when no active purchase is found. An existing purchase is restored
            // instead, so this command never starts a second purchase while one is active.
            if (purchase == null)
            {
                var newPurchase = await _inAppPurchaseService.MakePurchase();

                if (newPurchase != null)
                {
					var createdUser = CreateInAppPurchaseUser(newPurchase);

					OnSuccess(createdUser);
                }
                else
                {
                    // OnError already pushes an unsuccessful login event, so a purchase that
                    // returns null records that event twice.
                    OnError("");
					PushEvent(false);
                }
            }
            else
            {
                RestoreUserPurchaseAndLogin(purchase);
            }
        }

        private async void DoRestoreSubscription()
        {
            var purchase = await _inAppPurchaseService.WasItemPurchasedAndStillActive();

            // Without an active purchase, this command does nothing and shows no message.
            if (purchase != null)
            {
                RestoreUserPurchaseAndLogin(purchase);
            }
        }

		private void RestoreUserPurchaseAndLogin(InAppBillingPurchase inAppPurchase)
		{
			var createdUser = CreateInAppPurchaseUser(inAppPurchase);

			// Looks up a user already stored for this purchase token. If one is found, its Id
			// replaces the newly generated one, so a restored login keeps the same user id.
			var existingUser = _contentRepository.GetInAppPurchaseUser(inAppPurchase.PurchaseToken);
			if (existingUser != null)
			{
				createdUser.UserId = existingUser.Id;
			}

            OnSuccess(createdUser);
        }

        private AuthResponse CreateInAppPurchaseUser(InAppBillingPurchase inAppPurchase)
		{
			// UserId gets a new GUID suffix, so it is never empty, and Status is 1, so the
			// response passes both checks in SaveNewUserData. The purchase token becomes the user
			// token.
			var authResponse = new AuthResponse()
			{
				UserId = "inapp-purchase-user-" + Guid.NewGuid().ToString(),
				LoginType = "InAppPurchse",
				Name = "InApp Purchase " + inAppPurchase.ProductId,
				UserToken = inAppPurchase.PurchaseToken,
				Status = 1
			};

			return authResponse;
		}

        private async void OnSuccess(AuthResponse result)
        {
            SaveNewUserData(result);           
        }

        /// <summary>
        /// The error argument is ignored. The page always shows the same connection message with an
        /// empty title.
        /// </summary>
        private void OnError(string error)
        {
            PushEvent(false);

            NavigationParameters parameters = new NavigationParameters()
            {
                {"key_message", "We could not reach the server to check your account. Please check your connection or try again later."},
                {"key_title", ""},
            };
            _navigationService.NavigateAsync("GenericInfoPage", parameters);
        }

        private async void SaveNewUserData(AuthResponse result)
        {
            //response is bad
            if (string.IsNullOrEmpty(result.UserId))
            {
                // An empty UserId means the credentials were rejected. The primary and secondary
                // action entries are added only when the HasPrimaryAction and HasSecondaryAction
                // resources are true. In that case their title and parameter resources must also
                // exist.
                NavigationParameters errorParameters = new NavigationParameters()
                {
                    {"key_message", "We could not verify the credentials you have input. Please, try again." },
                    {"key_title", "Invalid Credentials" }
                };

				if((bool)Application.Current.Resources["HasPrimaryAction"])
				{
                    errorParameters.Add("HasPrimaryAction", true);
                    errorParameters.Add("PrimaryActionTitle", (string)Application.Current.Resources["PrimaryActionTitle"]);
                    errorParameters.Add("PrimaryActionParameter", (string)Application.Current.Resources["PrimaryActionParameter"]);
				}

				if ((bool)Application.Current.Resources["HasSecondaryAction"])
				{
                    errorParameters.Add("HasSecondaryAction", true);
                    errorParameters.Add("SecondaryActionTitle", (string)Application.Current.Resources["SecondaryActionTitle"]);
                    errorParameters.Add("SecondaryActionParameter", (string)Application.Current.Resources["SecondaryActionParameter"]);
				}

                PushEvent(false);

				await _navigationService.NavigateAsync("GenericInfoPage", errorParameters);
                return;
            }

            // Any status other than 1 means there is no active subscription. This page always
            // offers the contactSupportLink resource as its primary action.
            if (result.Status != 1)
            {
                NavigationParameters notSubscribedParameters = new NavigationParameters()
                {
                    {"key_message", "We can't find an active subscription for these login details. Please contact: " },
                    {"key_title", "Invalid subscription" }
                };

                notSubscribedParameters.Add("HasPrimaryAction", true);
                notSubscribedParameters.Add("PrimaryActionTitle", "support@jalberex.com");
                notSubscribedParameters.Add("PrimaryActionParameter", (string)Application.Current.Resources["contactSupportLink"]);

                PushEvent(false);

                await _navigationService.NavigateAsync("GenericInfoPage", notSubscribedParameters);
                return;
            }

            // IsAuthorized is always true here, because Status was checked above. LastAuth is UTC
            // in a sortable format with seven digits of fractional seconds.
            AppUser user = new AppUser()
            {
                Id = result.UserId,
                IsAuthorized = result.Status == 1 ? true : false,
                IsCurrentUser = true,
                LastAuth = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"),
                LoginType = result.LoginType,
                UserToken = result.UserToken
            };
            _contentRepository.SaveUserInfo(user);

			// PushEvent and PushTypeEvent read the user id from the repository, so they run after
			// SaveUserInfo has stored the new user.
			PushUserProperty(user.Id, user.LoginType);
            PushEvent(true);
            PushTypeEvent(result.LoginType);

			// Only the success path leaves the login page. Failure paths show an info page on top
			// of it instead.
			await _navigationService.GoBackAsync();
		}

        private string BuildSupportEmailFooter()
        {
            // Placeholders {0}, {1} and {2} receive the appName resource, the app version and the
            // device name. The line breaks are HTML tags for the email body.
            var bodyText = "<br />----------------------<br />(Please leave the following information in order to help us assist you)"
                + "<br />Application: {0} Update ver: {1}"
                + "<br />Device: {2}";

            var deviceInfoService = DependencyService.Get<Services.Interfaces.IDeviceInfoService>();
            var appVersionProvider = DependencyService.Get<Models.Interfaces.IAppVersionProvider>();

            var deviceInfo = deviceInfoService.GetDeviceName();
            return string.Format(bodyText, (string)Application.Current.Resources["appName"], appVersionProvider.AppVersion, deviceInfo);
        }

		private void PushEvent(bool isSuccessful)
		{
            AnalyticsEvent wasSuccessfulEvent = new AnalyticsEvent();
            wasSuccessfulEvent.Key = "login";
            // The value records the outcome. The attached user id is read from the repository when
            // this is called.
            wasSuccessfulEvent.Value = isSuccessful ? "successful_login" : "unsuccessful_login";
            wasSuccessfulEvent.UserInfoKey = "user_authentication_id";
            wasSuccessfulEvent.UserInfoValue = _contentRepository.GetCurrentUserId();

            _analytics.PushLoginEvent(wasSuccessfulEvent);
		}
        private void PushUserProperty(string userId, string userType)
        {
            // Sets two separate user properties, the user id and the login type, with one call
            // each.
            AnalyticsEvent userIdEvent = new AnalyticsEvent();
            userIdEvent.Key = "user_authentication_id";
            userIdEvent.Value = userId;

            _analytics.SetUserProperty(userIdEvent);

			AnalyticsEvent userTypeEvent = new AnalyticsEvent();
			userTypeEvent.Key = "user_type";
			userTypeEvent.Value = userType;

            _analytics.SetUserProperty(userTypeEvent);
		}

		private void PushTypeEvent(string loginType)
		{
			// A second "login" event whose value is the login type, such as "InAppPurchse" for
			// purchase users, so a successful login pushes two login events.
			AnalyticsEvent wasSuccessfulEvent = new AnalyticsEvent();
			wasSuccessfulEvent.Key = "login";
			wasSuccessfulEvent.Value = loginType;
			wasSuccessfulEvent.UserInfoKey = "user_authentication_id";
			wasSuccessfulEvent.UserInfoValue = _contentRepository.GetCurrentUserId();

            _analytics.PushLoginEvent(wasSuccessfulEvent);
		}

        #endregion

        #region ---------------- Properties ----------------

        /// <summary>
        /// Plain auto-properties without change notification, so later changes are not announced to
        /// the view.
        /// </summary>
        public bool IsMobile {get;set;}
        public bool IsTablet { get; set; }

        public string ContactUsUrl { get; set; }
        public string TermsUrl { get; set; }
        public string PrivacyPolicyUrl { get; set; }

        /// <summary>
        /// Starts true, and nothing in this class changes it.
        /// </summary>
        public bool SecondFieldIsPassword
        {
            get => _secondFieldIsPassword;
            set => SetProperty(ref _secondFieldIsPassword, value);
        }

        public string CredentialOne
		{
			get => _credentialOne;
			set => SetProperty(ref _credentialOne, value);
		}

        public string CredentialTwo
        {
            get => _credentialTwo;
            set => SetProperty(ref _credentialTwo, value);
        }

        public string LoginButtonText
		{
			get => _loginButtonText;
			set => SetProperty(ref _loginButtonText, value);
		}

        public string PurchaseButtonText
        {
            get => _purchaseButtonText;
            set => SetProperty(ref _purchaseButtonText, value);
        }

        public Color LoginColor
        {
            get => _loginColor;
            set => SetProperty(ref _loginColor, value);
        }

        public bool IsRestorePurchaseVisible
		{
			get => isRestorePurchaseVisible;
			set => SetProperty(ref isRestorePurchaseVisible, value);
		}

        public bool LoginIsEnabled
		{
			get => _loginIsEnabled;
			set => SetProperty(ref _loginIsEnabled, value);
		}
        #endregion
    }


}
