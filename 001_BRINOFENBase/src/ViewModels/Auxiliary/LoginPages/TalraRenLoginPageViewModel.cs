/*
 * Runs a login that happens inside a web view. Initialize starts a timed loader message.
 * DoWebViewNavigating and DoWebViewNavigated track the URL and swap the progress indicator for the
 * content. Two Check methods take page HTML, pull a user id out of it (plus a token in the SSO
 * case) and call SaveNewUserData. That method rejects an empty id or a non-LIVE status with
 * GenericInfoPage. Otherwise it saves a fresh AppUser, sets CPD years only if they are blank, and
 * navigates back.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using BRINOFEN.Base.Models.Auth;
using BRINOFEN.Base.Models.Profile;
using BRINOFEN.Base.Services;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.Auxiliary.LoginPages
{
    public class TalraRenLoginPageViewModel : BaseLoginPageViewModel
    {
        /// <summary>
        /// These are kept so CheckUserValidationSecretSSO can build its own AuthService and log
        /// failures.
        /// </summary>
        readonly IErrorLog _errorLog;
        readonly IPageDialogService _dialogService;

        public TalraRenLoginPageViewModel(INavigationService navigationService,
            Repository contentRepository,
            IEventAggregator eventAggregator,
            IAnalytics analytics,
            INetworkService networkService,
            IPageDialogService dialogService,
            IErrorLog errorLog)
            : base(navigationService, contentRepository, eventAggregator, analytics, networkService, dialogService, errorLog)
        {
            _errorLog = errorLog;
            _dialogService = dialogService;
            SendEmail = new DelegateCommand<string>(DoSendEmail);
            CallNumber = new DelegateCommand<string>(DoCallNumber);
        }

        /// <summary>
        /// The page starts with the progress indicator visible and the content hidden.
        /// DoWebViewNavigated switches them once, and nothing here switches them back.
        /// </summary>
        bool _showProgress = true;
        public bool ShowProgress
        {
            get { return _showProgress; }
            set { SetProperty(ref _showProgress, value); }
        }

        bool _showContent = false;
        public bool ShowContent
        {
            get { return _showContent; }
            set { SetProperty(ref _showContent, value); }
        }

        string _sourceUrl;
        public string SourceUrl
        {
            get { return _sourceUrl; }
            set { SetProperty(ref _sourceUrl, value); }
        }

        string _loaderMessage;
        public string LoaderMessage
        {
            get { return _loaderMessage; }
            set { SetProperty(ref _loaderMessage, value); }
        }

        public DelegateCommand<string> SendEmail { get; set; }
        public DelegateCommand<string> CallNumber { get; set; }

        /// <summary>
        /// The timer ticks every 10 seconds, and iterations picks the message. The first tick keeps
        /// "Loading...", the second shows the waiting message and the third the problem message.
        /// The fourth tick resets the counter and returns false, which stops the timer and leaves
        /// the last message showing.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                LoaderMessage = "Loading...";

                int iterations = 0;

                Device.StartTimer(new TimeSpan(0, 0, 10), () =>
                {
                    if (iterations == 0)
                    {
                        LoaderMessage = "Loading...";
                        iterations++;
                        return true;
                    }
                    else if (iterations == 1)
                    {
                        LoaderMessage = "We’re working on connecting you to this service. Please wait…";
                        iterations++;
                        return true;
                    }
                    else if (iterations == 2)
                    {
                        LoaderMessage = "We seem to be having problems connecting you to this service. Please continue waiting or try again shortly.";
                        iterations++;
                        return true;
                    }
                    else
                    {
                        iterations = 0;
                        return false;
                    }
                });
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Unlike a lookup-and-update flow, this always builds a new AppUser and hands it to
        /// SaveUserInfo. The first feature string becomes UserToken, so Features must not be null;
        /// an empty list leaves the token null.
        /// </summary>
        public async override void SaveNewUserData(AuthResponse authResponse, UserStatusResponse userStatus)
        {
            if (string.IsNullOrEmpty(authResponse.UserId))
            {
                var errorParams = new NavigationParameters();
                errorParams.Add("key_message", "We could not verify the credentials you have input. Please, try again.");
                errorParams.Add("key_title", "Invalid Credentials");

                if ((bool)Application.Current.Resources["HasPrimaryAction"])
                {
                    errorParams.Add("HasPrimaryAction", true);
                    errorParams.Add("PrimaryActionTitle", (string)Application.Current.Resources["PrimaryActionTitle"]);
                    errorParams.Add("PrimaryActionParameter", (string)Application.Current.Resources["PrimaryActionParameter"]);
                }
                if ((bool)Application.Current.Resources["HasSecondaryAction"])
                {
                    errorParams.Add("HasSecondaryAction", true);
                    errorParams.Add("SecondaryActionTitle", (string)Application.Current.Resources["SecondaryActionTitle"]);
                    errorParams.Add("SecondaryActionParameter", (string)Application.Current.Resources["SecondaryActionParameter"]);
                }

                PushEvent(false);
                await _navigationService.NavigateAsync("GenericInfoPage", errorParams);
            }
            else
            {
                // A non-LIVE status shows the subscription page and returns before anything is
                // saved.
                if (authResponse.Status != (int)AuthStatus.StatusTypes.LIVE)
                {
                    var errorParams = new NavigationParameters();
                    errorParams.Add("key_message", "We can't find an active subscription for these login details. Please contact: ");
                    errorParams.Add("key_title", "Invalid subscription");

                    errorParams.Add("HasPrimaryAction", true);
                    errorParams.Add("PrimaryActionTitle", "info@society.example");
                    errorParams.Add("PrimaryActionParameter", "info@society.example");

                    PushEvent(false);
                    await _navigationService.NavigateAsync("GenericInfoPage", errorParams);
                    return;
                }

                AppUser user = new AppUser
                {
                    Id = authResponse.UserId,
                    IsAuthorized = authResponse.Status == (int)AuthStatus.StatusTypes.LIVE,
                    IsCurrentUser = true,
                    LastAuth = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"),
                    UserEmail = string.Empty,
                    RpsMembershipId = string.Empty,
                    UserToken = userStatus.Features.FirstOrDefault(),
                    LoginType = authResponse.LoginType,
                    PermissionList = string.Join("_", userStatus.Permissions)
                };

                _contentRepository.SaveUserInfo(user);

                // The current user is read back so that CPD years are filled only when blank.
                // Years already stored survive a later login, and GetCurrentUser must return a
                // user here.
                var updatedUser = _contentRepository.GetCurrentUser();
                if (string.IsNullOrWhiteSpace(updatedUser.CPDYear))
                {
                    // The "yyyy" format gives a four-digit year. On the first login both fields
                    // hold the same current year.
                    updatedUser.CPDYear = DateTime.UtcNow.ToString("yyyy");
                    updatedUser.ActiveCPDYear = DateTime.UtcNow.ToString("yyyy");

                    _contentRepository.SaveUserInfo(updatedUser);
                }

                PushEvent(true);
                await _navigationService.GoBackAsync();
            }
        }

        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// The first feature is read as Platforms JSON, and three keys are written with INSERT OR
        /// REPLACE: securityinstitute, pdp and pld. No rows are deleted first, and hl and brivolin
        /// are not written.
        /// </summary>
        private void StoreSSOLinks(List<string> features)
        {
            if (features == null || features.Count == 0)
            {
                return;
            }
            Platforms platforms = JsonConvert.DeserializeObject<Platforms>(features.FirstOrDefault());

            string siSSOSql = "INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('" + (string)Application.Current.Resources["securityinstitutePlatformKey"] + "', '" + EscapeSql(platforms.securityinstitute) + "')";
            _contentRepository.ExecuteSQLCommand(siSSOSql);

            string pdpSSOSql = "INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('" + (string)Application.Current.Resources["pdpPlatformKey"] + "', '" + EscapeSql(platforms.pdp) + "')";
            _contentRepository.ExecuteSQLCommand(pdpSSOSql);

            string pldSSOSql = "INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('" + (string)Application.Current.Resources["pldPlatformKey"] + "', '" + EscapeSql(platforms.pld) + "')";
            _contentRepository.ExecuteSQLCommand(pldSSOSql);
        }

        /// <summary>
        /// The id is the text after the first ':' and before the last '}', trimmed. For example, "
        /// abc123 }" after the colon gives "abc123", and quotes around the id are kept. With no ':'
        /// the whole string is used. With no '}' the length becomes 0 and nothing is saved.
        /// </summary>
        public void CheckUserValidationSecret(string inputHtml)
        {
            if (string.IsNullOrWhiteSpace(inputHtml))
            {
                return;
            }

            var firstCut = inputHtml.Substring(inputHtml.IndexOf(":") + 1);
            var secondCut = firstCut.Substring(0, Math.Max(firstCut.LastIndexOf("}"), 0)).Trim();

            if (!string.IsNullOrWhiteSpace(secondCut))
            {
                // The status is set to LIVE directly, so SaveNewUserData goes on to store the
                // user. The login type is "kneehigh".
                AuthResponse ar = new AuthResponse()
                {
                    UserId = secondCut,
                    Status = (long)AuthStatus.StatusTypes.LIVE,
                    LoginType = "kneehigh"
                };
                // These empty lists make SaveNewUserData store a null token and an empty
                // PermissionList.
                UserStatusResponse usr = new UserStatusResponse()
                {
                    Features = new List<string>(),
                    Permissions = new List<string>()
                };                

                // SaveNewUserData is async void, so this call returns before navigation finishes.
                SaveNewUserData(ar, usr);
            }
        }

        /// <summary>
        /// Expects HTML ending in value="id|token"&gt;. For example, &lt;input value="u1|t9"&gt;
        /// gives "u1|t9" and then ["u1","t9"]. A bare "\"&gt;" after value=" means an empty value,
        /// and the method returns. Every exception, such as a missing '|' making index 1 fail, is
        /// posted to the error log and not rethrown.
        /// </summary>
        public async Task CheckUserValidationSecretSSO(string inputHtml)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(inputHtml) || !inputHtml.Contains("value"))
                {
                    return;
                }

                // Seven is the length of value=" so the cut starts right after the opening quote.
                var firstCut = inputHtml.Substring(inputHtml.IndexOf("value=\"") + 7);

                if (firstCut == "\">")
                {
                    return;
                }

                // Drops the closing quote and angle bracket, so the HTML must end exactly with
                // "\">".
                var tokensJson = firstCut.Substring(0, firstCut.Length - 2);

                var userIdAndToken = tokensJson.Split('|');

                AuthService authService = new AuthService(_contentRepository, _eventAggregator, _navigationService, _dialogService, _errorLog);
                // The status check runs with the extracted id and token. A user whose permissions
                // do not include exactly "TALRAREN" is silently not logged in.
                var result = await authService.CheckUserStatus(userIdAndToken[0], userIdAndToken[1]);
                if (!result.Permissions.Contains("TALRAREN"))
                {
                    // user is not a member
                    return;
                }

                if (!string.IsNullOrWhiteSpace(tokensJson))
                {
                    AuthResponse ar = new AuthResponse()
                    {
                        UserId = userIdAndToken[0],
                        Status = (long)AuthStatus.StatusTypes.LIVE,
                        LoginType = "sso"
                    };
                    // The service's features and permissions are passed on, so the first returned
                    // feature becomes the stored UserToken.
                    UserStatusResponse usr = new UserStatusResponse()
                    {
                        Features = result.Features,
                        Permissions = result.Permissions
                    };

                    SaveNewUserData(ar, usr);

                }
            }
            catch (Exception ex)
            {
                await _errorLog.PostErrorMessage(_contentRepository, ex.Message, ex.StackTrace);
            }
        }

        void DoSendEmail(string email)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IEmailService>().SendEmail(string.Empty, string.Empty, new string[] { email.Replace("mailto:", "") });
            }
            else
            {
                Device.OpenUri(new Uri(email));
            }
        }
        void DoCallNumber(string phoneNumber)
        {
            Device.OpenUri(new Uri($"tel:{phoneNumber}"));
        }

        /// <summary>
        /// Blank URLs are ignored, so SourceUrl keeps the last non-blank address.
        /// </summary>
        public void DoWebViewNavigating(string url)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                SourceUrl = url;
            }
        }

        public void DoWebViewNavigated()
        {
            ShowContent = true;

            ShowProgress = false;
        }
    }
}
