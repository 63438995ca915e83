/*
 * Abstract base for login pages. The Login command checks connectivity and that both credential
 * fields are filled, then authenticates the trimmed values through a new AuthService. It then
 * fetches the user's status and hands both results to SaveNewUserData, which each subclass
 * implements. Validation problems are shown on GenericInfoPage rather than in dialogs. CanLogin is
 * cleared while the authentication call runs so the view can disable the button. A contactSupport
 * navigation parameter opens an email, and closing goes back and publishes carousel index 0.
 */
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Models.Analytic;
using BRINOFEN.Base.Models.Auth;
using BRINOFEN.Base.Services;
using BRINOFEN.Base.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.MasterDetailRoot
{
    public abstract class BaseLoginPageViewModel : BaseViewModel
    {
        private bool _canLogin;
        private string _credentialOne;
        private string _credentialTwo;
        private string _firstLoginFieldName;
        private string _secondLoginFieldName;

        internal readonly Repository _contentRepository;
        internal readonly IEventAggregator _eventAggregator;
        private readonly IAnalytics _analytics;
        private readonly INetworkService _networkService;
        private readonly IPageDialogService _dialogService;
        internal readonly IErrorLog _errorLog;

        public BaseLoginPageViewModel(INavigationService navigationService,
            Repository contentRepository,
            IEventAggregator eventAggregator,
            IAnalytics analytics,
            INetworkService networkService,
            IPageDialogService dialogService,
            IErrorLog errorLog) : base
            (navigationService)
        {
            _contentRepository = contentRepository;
            _eventAggregator = eventAggregator;
            _analytics = analytics;
            _networkService = networkService;
            _errorLog = errorLog;
            _dialogService = dialogService;
            Login = new DelegateCommand(DoLogin);
            ClosePage = new DelegateCommand(DoClosePage);
            // Starts enabled; DoLoginAsync turns it off only around the authentication call.
            CanLogin = true;
        }

        public DelegateCommand<string> SelectLoginType { get; set; }

        public DelegateCommand Login { get; set; }

        public DelegateCommand ClosePage { get; set; }

        public bool CanLogin
        {
            get { return _canLogin; }
            set { SetProperty(ref _canLogin, value); }
        }

        public string CredentialOne
        {
            get { return _credentialOne; }
            set { SetProperty(ref _credentialOne, value); }
        }

        public string CredentialTwo
        {
            get { return _credentialTwo; }
            set { SetProperty(ref _credentialTwo, value); }
        }

        public string FirstLoginFieldName
        {
            get { return _firstLoginFieldName; }
            set { SetProperty(ref _firstLoginFieldName, value); }
        }

        public string SecondLoginFieldName
        {
            get { return _secondLoginFieldName; }
            set { SetProperty(ref _secondLoginFieldName, value); }
        }

        /// <summary>
        /// Only the contactSupport key is acted on; any other parameters are ignored.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null && parameters.ContainsKey("contactSupport"))
            {
                DoSendEmail((string)parameters["contactSupport"]);
            }   
        }

        void DoSendEmail(string email)
        {
            // The value is treated as a mailto URI. iOS strips the "mailto:" prefix and passes the
            // rest to the registered IEmailService as the only recipient, with two empty string
            // arguments. Other platforms hand the whole URI to the system.
            if (Device.RuntimePlatform == "iOS")
                DependencyService.Get<IEmailService>().SendEmail(string.Empty, string.Empty, new string[] { email.Replace("mailto:", "") });
            else
                Device.OpenUri(new Uri(email));
            
        }

        internal virtual void DoClosePage()
        {
            // Goes back, then publishes 0 on SetCarouselPositionByIndexEvent for its subscribers;
            // virtual so subclasses can change what closing does.
            _navigationService.GoBackAsync();
            _eventAggregator.GetEvent<SetCarouselPositionByIndexEvent>().Publish(0);
        }

        /// <summary>
        /// Shows a title and message on GenericInfoPage; as async void, DoLoginAsync returns null
        /// without waiting for this navigation.
        /// </summary>
        private async void ShowNetworkError(string title, string message)
        {
            NavigationParameters parameters = new NavigationParameters
            {
                { "key_message", message },
                { "key_title", title }
            };

            await _navigationService.NavigateAsync("GenericInfoPage", parameters);
        }

        internal async void DoLogin()
        {
            // A null response, from a failed check or from the auth service, ends the attempt
            // here; otherwise the status lookup and save run in OnSuccess.
            var response = await DoLoginAsync();

            if (response != null)
                OnSuccess(response);
        }

        internal virtual async Task<AuthResponse> DoLoginAsync()
        {
            // The checks run in this order, so an offline device sees the offline message even
            // when the fields are empty.
            if (!_networkService.IsConnected())
            {
                ShowNetworkError("Offline", "You appear to be offline, please connect to the internet to login");
                return null;
            }

            // Empty strings fail this check, but whitespace-only values pass and are trimmed to
            // empty before being sent.
            if (string.IsNullOrEmpty(CredentialOne) || string.IsNullOrEmpty(CredentialTwo))
            {
                ShowNetworkError("Empty Fields", "Please fill in both fields in order to login.");
                return null;
            }

            // Disabled before the call and re-enabled once it returns, so a bound button can block
            // repeated taps during authentication.
            CanLogin = false;

            var authService = new AuthService(
                _contentRepository,
                _eventAggregator,
                _navigationService,
                _dialogService,
                _errorLog);

            AuthResponse authResponse = await authService.AuthenticateAndAuthorizeUser(CredentialOne.Trim(), CredentialTwo.Trim());

            CanLogin = true;

            return authResponse;
        }

        protected async void OnSuccess(AuthResponse authResponse)
        {
            // The status call needs the user id and token from the successful authentication; its
            // result goes, with the auth response, to the subclass's SaveNewUserData.
            var authService = new AuthService(
                _contentRepository,
                _eventAggregator,
                _navigationService,
                _dialogService,
                _errorLog);

            UserStatusResponse userStatus = await authService.CheckUserStatus(authResponse.UserId, authResponse.UserToken);

            SaveNewUserData(authResponse, userStatus);
        }

        /// <summary>
        /// Records an unsuccessful login, then shows the credential error page only when both
        /// fields were filled.
        /// </summary>
        private async void OnError(string error)
        {
            PushEvent(false);

            if (!string.IsNullOrEmpty(CredentialOne) && !string.IsNullOrEmpty(CredentialTwo))
            {
                NavigationParameters navigationParameters = new NavigationParameters
                {
                    { "key_message", "We could not verify the credentials you have input. Please, try again." },
                    { "key_title", "Problems logging in?" }
                };

                // Primary and secondary action buttons are added only when the matching app
                // resources are true. Each of these resources must exist and hold the bool or
                // string it is cast to, or the lookup or cast throws.
                if ((bool)Application.Current.Resources["HasPrimaryAction"])
                {
                    navigationParameters.Add("HasPrimaryAction", true);
                    navigationParameters.Add("PrimaryActionTitle", (string)Application.Current.Resources["PrimaryActionTitle"]);
                    navigationParameters.Add("PrimaryActionParameter", (string)Application.Current.Resources["PrimaryActionParameter"]);
                }
                if ((bool)Application.Current.Resources["HasSecondaryAction"])
                {
                    navigationParameters.Add("HasSecondaryAction", true);
                    navigationParameters.Add("SecondaryActionTitle", (string)Application.Current.Resources["SecondaryActionTitle"]);
                    navigationParameters.Add("SecondaryActionParameter", (string)Application.Current.Resources["SecondaryActionParameter"]);
                }

                await _navigationService.NavigateAsync("GenericInfoPage", navigationParameters);
            }
        }


        /// <summary>
        /// Implemented by each concrete login page to store the authenticated user's data and
        /// status.
        /// </summary>
        public abstract void SaveNewUserData(AuthResponse authResponse, UserStatusResponse userStatus);

        public void PushEvent(bool isSuccessful)
        {
            // Value is successful_login or unsuccessful_login, and the user id is read from the
            // repository at the time of the call.
            AnalyticsEvent analyticsEvent = new AnalyticsEvent
            {
                Key = "login",
                Value = isSuccessful ? "successful_login" : "unsuccessful_login",
                UserInfoKey = "user_authentication_id",
                UserInfoValue = _contentRepository.GetCurrentUserId()
            };

            _analytics.PushLoginEvent(analyticsEvent);
        }
    }
}
