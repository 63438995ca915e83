/*
 * Backs a login page that can run through a web view. A timed loader message, web-view URL and
 * loading flags, and a member/non-member switch shape the page, while commands open support email
 * and phone links. CheckUserValidationSecret pulls a user id out of page HTML and passes a
 * synthetic live AuthResponse to SaveNewUserData. SaveNewUserData sends missing ids and non-live
 * statuses to the generic info page; otherwise it saves the user, fills in a missing CPD year and
 * navigates back. StoreSSOLinks reads platform links from a JSON feature string and writes them
 * into the settings table as SQL commands.
 */
using Prism;
using Prism.Commands;
using Prism.Services;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.Models.Profile;
using System.Collections.Generic;
using BRINOFEN.Base.Models.Auth;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using System.Windows.Input;
using System;
using System.Linq;
using Newtonsoft.Json;

namespace BRINOFEN.Base.ViewModels.Auxiliary.LoginPages
{
    public class VELVIVIKLoginPageViewModel : BaseLoginPageViewModel
    {
        private bool _showContent;
        private string _sourceUrl;
        private string _loaderMessage;

        /// <summary>
        /// Starts true so the loader shows before the first web-view navigation completes.
        /// </summary>
        private bool _showProgress = true;
        public bool ShowProgress
        {
            get { return _showProgress; }
            set { SetProperty(ref _showProgress, value); }
        }

        public bool ShowContent
        {
            get { return _showContent; }
            set { SetProperty(ref _showContent, value); }
        }

        public string SourceUrl
        {
            get { return _sourceUrl; }
            set { SetProperty(ref _sourceUrl, value); }
        }

        public string LoaderMessage
        {
            get { return _loaderMessage; }
            set { SetProperty(ref _loaderMessage, value); }
        }

        public DelegateCommand<string> SendEmail { get; set; }
        public DelegateCommand<string> CallNumber { get; set; }
        public DelegateCommand SwitchLoginModeToMember { get; set; }
        public DelegateCommand SwitchLoginModeToNonMember { get; set; }
        public DelegateCommand Login { get; set; }

        private bool secondFieldIsPassword = true;
        public bool SecondFieldIsPassword
        {
            get { return secondFieldIsPassword; }
            set { SetProperty(ref secondFieldIsPassword, value); }
        }

        /// <summary>
        /// IsMember and IsNotMember form a pair that the switch commands always set to opposite
        /// values. The page starts in member mode.
        /// </summary>
        private bool isMember = true;
        public bool IsMember
        {
            get { return isMember; }
            set { SetProperty(ref isMember, value); }
        }

        private bool isNotMember = false;
        public bool IsNotMember
        {
            get { return isNotMember; }
            set { SetProperty(ref isNotMember, value); }
        }

        public VELVIVIKLoginPageViewModel(INavigationService navigationService, Repository contentRepository, IEventAggregator eventAggregator,
            IAnalytics analytics, INetworkService networkService, IPageDialogService dialogService, IErrorLog errorLog) : base(navigationService, contentRepository, eventAggregator, analytics, networkService, dialogService, errorLog)
        {
            SendEmail = new DelegateCommand<string>(DoSendEmail);
            CallNumber = new DelegateCommand<string>(DoCallNumber);
            SwitchLoginModeToMember = new DelegateCommand(DoSwitchToMember);
            SwitchLoginModeToNonMember = new DelegateCommand(DoSwitchToNonMember);
            Login = new DelegateCommand(DoLogin);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                // Shown immediately, so the page has text before the first ten-second tick.
                LoaderMessage = "Loading...";

                var iterations = 0;
                // Every ten seconds: the first tick keeps "Loading...", the second shows the
                // waiting message and the third the problem message. The fourth tick resets the
                // counter and stops the timer, so after 40 seconds the problem message stays.
                Xamarin.Forms.Device.StartTimer(new TimeSpan(0, 0, 10), () =>
                {
                    if (iterations == 0)
                    {
                        LoaderMessage = "Loading...";
                        iterations++;
                        return true; // True = Repeat again, False = Stop the timer
                    }
                    else if (iterations == 1)
                    {
                        LoaderMessage = "We’re working on connecting you to this service. Please wait…";
                        iterations++;
                        return true; // True = Repeat again, False = Stop the timer
                    }
                    else if (iterations == 2)
                    {
                        LoaderMessage = "We seem to be having problems connecting you to this service. Please continue waiting or try again shortly.";
                        iterations++;
                        return true; // True = Repeat again, False = Stop the timer
                    }

                    iterations = 0;
                    return false; // True = Repeat again, False = Stop the timer
                });
            }
            catch(Exception ex)
            {

            }
        }

        public override async void SaveNewUserData(AuthResponse authResponse, UserStatusResponse userStatus)
        {
            // An empty user id counts as failed verification, and nothing is stored on this path.
            if (string.IsNullOrEmpty(authResponse.UserId))
            {
                var parameters = new NavigationParameters
                    {
                        { "key_message", "We could not verify the credentials you have input. Please, try again." },
                        { "key_title", "Invalid Credentials" }
                    };

                // Each optional info-page button is switched on by a boolean app resource and
                // contributes its flag, title and parameter together.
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

                PushEvent(false);
                await _navigationService.NavigateAsync("GenericInfoPage", parameters);
                return;
            }

            // A valid id without LIVE status goes to an "Invalid subscription" page with a fixed
            // primary action, so only live users reach the save below.
            if (authResponse.Status != (int)AuthStatus.StatusTypes.LIVE)
            {
                var parameters = new NavigationParameters
                    {
                        { "key_message", "We can't find an active subscription for these login details. Please contact: " },
                        { "key_title", "Invalid subscription" }
                    };

                parameters.Add("HasPrimaryAction", true);
                parameters.Add("PrimaryActionTitle", "info@support.example");
                parameters.Add("PrimaryActionParameter", "info@support.example");

                PushEvent(false);
                await _navigationService.NavigateAsync("GenericInfoPage", parameters);
                return;
            }

            // PermissionList here is the first feature string rather than joined permissions:
            // features ["x","y"] gives "x", and an empty or null list gives an empty string.
            // IsAuthorized is always true because status was checked above.
            var currentUser = new AppUser()
            {
                Id = authResponse.UserId,
                IsAuthorized = (authResponse.Status == (int)AuthStatus.StatusTypes.LIVE),
                IsCurrentUser = true,
                LastAuth = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"),
                UserEmail = string.Empty,
                RpsMembershipId = string.Empty,
                LoginType = authResponse.LoginType,
                PermissionList = userStatus.Features != null && userStatus.Features.Count > 0 ? userStatus.Features[0] : string.Empty
            };

            _contentRepository.SaveUserInfo(currentUser);

            // Reads the current user back after the first save. If its CPD year is blank, both CPD
            // year fields get the current four-digit UTC year and the record is saved again. An
            // existing year is left alone.
            var savedUser = _contentRepository.GetCurrentUser();
            if (string.IsNullOrWhiteSpace(savedUser.CPDYear))
            {
                savedUser.CPDYear = DateTime.UtcNow.ToString("yyyy");
                savedUser.ActiveCPDYear = DateTime.UtcNow.ToString("yyyy");
                _contentRepository.SaveUserInfo(savedUser);
            }

            PushEvent(true);
            await _navigationService.GoBackAsync();
        }

        /// <summary>
        /// Expects the first feature to be JSON for Platforms. Each of its three values is written
        /// to the settings table with INSERT OR REPLACE, under a key name taken from app resources.
        /// </summary>
        private void StoreSSOLinks(List<string> features)
        {
            if(features == null || features.Count == 0)
            {
                return;
            }

            // On a non-empty list, FirstOrDefault is simply the first entry. JSON that lacks a
            // property leaves it null; EscapeSqlValue passes that through, and the interpolation
            // writes it as an empty value.
            var itemInfo = JsonConvert.DeserializeObject<Platforms>(features.FirstOrDefault());

            var brivolinKey = $"INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('{(string)Application.Current.Resources["brivolinPlatformKey"]}', '{EscapeSqlValue(itemInfo.brivolin)}')";
            _contentRepository.ExecuteSQLCommand(brivolinKey);

            var pdpKey = $"INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('{(string)Application.Current.Resources["pdpPlatformKey"]}', '{EscapeSqlValue(itemInfo.pdp)}')";
            _contentRepository.ExecuteSQLCommand(pdpKey);

            var pldKey = $"INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('{(string)Application.Current.Resources["pldPlatformKey"]}', '{EscapeSqlValue(itemInfo.pld)}')";
            _contentRepository.ExecuteSQLCommand(pldKey);
        }

        /// <summary>
        /// Doubles single quotes so values stay inside their SQL string literal, e.g. it's becomes
        /// it''s. A null value stays null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Pulls a user id from HTML shaped like value="{key: id}" and logs that user in via
        /// SaveNewUserData with LIVE status, a fixed login type and empty lists, so PermissionList
        /// ends up empty. SaveNewUserData is async void, so this returns before saving and
        /// navigation complete.
        /// </summary>
        public void CheckUserValidationSecret(string inputHtml)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(inputHtml) || !inputHtml.Contains("value"))
                {
                    return;
                }

            // Seven is the length of value=". An empty attribute at the very end leaves only ">
            // and returns.
            var tokenSplit = inputHtml.Substring(inputHtml.IndexOf("value=\"") + 7);
            if (tokenSplit == "\">")
                {
                    return;
                }
            // Example: <input value="{id: abc123}"> becomes {id: abc123}">, then " abc123}">"
            // after the first colon. Cutting at the last brace and trimming gives abc123.
            var splitKey = tokenSplit.Substring(tokenSplit.IndexOf(":") + 1);
            // With no closing brace, LastIndexOf gives -1 and Substring throws; the catch then
            // leaves the user unsaved.
            var sfUserId = splitKey.Substring(0, splitKey.LastIndexOf("}")).Trim();

            if (!string.IsNullOrWhiteSpace(sfUserId))
            {
                var authResponse = new AuthResponse()
                {
                    UserId = sfUserId,
                    Status = (long)AuthStatus.StatusTypes.LIVE,
                    LoginType = "anklehigh"
                };

                var userStatus = new UserStatusResponse()
                  {
                      Features = new List<string>(),
                      Permissions = new List<string>()
                  };

                SaveNewUserData(authResponse, userStatus);
            }
            }
            catch (Exception ex)
            {
                //do nothing
            }
        }
        
        private void DoSendEmail(string email)
        {
            // On iOS the platform email service gets the address with "mailto:" removed, plus two
            // empty strings. Other platforms open the string as a URI, so it must be a full
            // mailto: link.
            if (Device.RuntimePlatform == "iOS")
            {
                var emailService = DependencyService.Get<IEmailService>();
                emailService.SendEmail(string.Empty, string.Empty, new string[] { email.Replace("mailto:", "") });
            }
            else
            {
                Device.OpenUri(new Uri(email));
            }
        }

        private void DoCallNumber(string phoneNumber)
        {
            // Prefixes tel:, e.g. 5550100 becomes tel:5550100, and opens it with the system
            // handler.
            Device.OpenUri(new Uri("tel:" + phoneNumber));
        }

        public void DoWebViewNavigating(string url)
        {
            // Blank URLs are ignored, so SourceUrl keeps the last real address.
            if (!string.IsNullOrWhiteSpace(url))
            {
                SourceUrl = url;
            }
        }

        /// <summary>
        /// Hides the loader and shows the content after a navigation completes. Nothing in this
        /// class turns the loader back on for later navigations.
        /// </summary>
        public void DoWebViewNavigated()
        {
            ShowContent = true;
            ShowProgress = false;
        }

        /// <summary>
        /// Both switch methods write both flags, so exactly one of IsMember and IsNotMember is
        /// true.
        /// </summary>
        private void DoSwitchToMember()
        {
            IsMember = true;
            IsNotMember = false;
        }

        private void DoSwitchToNonMember()
        {
            IsMember = false;
            IsNotMember = true;
        }
    }
}
