/*
 * Backs a web-view login page. It shows a loader whose message escalates on a timer, tracks the
 * web view's URL and loading state, pulls a user id out of page HTML, and turns that id into a
 * stored signed-in user. CheckUserValidationSecret parses the HTML and hands a synthetic live
 * AuthResponse to SaveNewUserData. SaveNewUserData sends missing ids and non-live statuses to the
 * generic info page; otherwise it saves the user, fills in a missing CPD year and navigates back.
 * ShowProgress starts true and ShowContent false until the web view reports a finished navigation.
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
using System;

namespace BRINOFEN.Base.ViewModels.Auxiliary.LoginPages
{
    public class SYRALINLoginPageViewModel : BaseLoginPageViewModel
    {
        private bool _showContent;
        private string _sourceUrl;
        private string _loaderMessage;

        /// <summary>
        /// Starts true so the loader is visible before the web view's first navigation completes.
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

        public SYRALINLoginPageViewModel(INavigationService navigationService, Repository contentRepository, IEventAggregator eventAggregator,
            IAnalytics analytics, INetworkService networkService, IPageDialogService dialogService, IErrorLog errorLog) : base(navigationService, contentRepository, eventAggregator, analytics, networkService, dialogService, errorLog)
        {

        }

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                // Set before the timer starts, so the first message shows at once instead of after
                // ten seconds.
                LoaderMessage = "Loading...";

                var iterations = 0;
                // Fires every ten seconds. At 10 s it keeps "Loading...", at 20 s it switches to
                // the waiting message, and at 30 s to the problem message. At 40 s it resets the
                // counter and stops, leaving the problem message on screen. The timer runs
                // independently of ShowProgress.
                Xamarin.Forms.Device.StartTimer(new TimeSpan(0, 0, 10), () => {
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
            catch (Exception ex)
            {

            }
        }

        public override async void SaveNewUserData(AuthResponse authResponse, UserStatusResponse userStatus)
        {
            // An empty user id means verification failed, and nothing is stored on this path.
            if (string.IsNullOrEmpty(authResponse.UserId))
            {
                var parameters = new NavigationParameters
                    {
                        { "key_message", "We could not verify the credentials you have input. Please, try again." },
                        { "key_title", "Invalid Credentials" }
                    };

                // Optional buttons are enabled by boolean app resources, and each adds its flag,
                // title and parameter together.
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

            // A known user whose status is not LIVE gets an "Invalid subscription" page with a
            // fixed primary action instead of being saved.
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

            // Status is LIVE by this point, so IsAuthorized is always true here. Permissions are
            // joined with underscores, e.g. ["a","b"] gives "a_b".
            var currentUser = new AppUser()
            {
                Id = authResponse.UserId,
                IsAuthorized = (authResponse.Status == (int)AuthStatus.StatusTypes.LIVE),
                IsCurrentUser = true,
                LastAuth = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"),
                UserEmail = string.Empty,
                RpsMembershipId = string.Empty,
                LoginType = authResponse.LoginType,
                PermissionList = string.Join("_", userStatus.Permissions)
            };

            _contentRepository.SaveUserInfo(currentUser);

            // Reads the current user back from the repository after the first save. When its CPD
            // year is blank, both CPD year fields are set to the current four-digit UTC year and
            // the record is saved again. A year that is already set is kept.
            var savedUser = _contentRepository.GetCurrentUser();
            if (string.IsNullOrWhiteSpace(savedUser.CPDYear))
            {
                savedUser.CPDYear = DateTime.UtcNow.ToString("yyyy");
                savedUser.ActiveCPDYear = DateTime.UtcNow.ToString("yyyy");
                _contentRepository.SaveUserInfo(savedUser);
            }

            // The success event and back navigation come only after both saves.
            PushEvent(true);
            await _navigationService.GoBackAsync();
        }

        /// <summary>
        /// Extracts a user id from HTML of the form value="{key: id}". When one is found, it logs
        /// that user in through SaveNewUserData with LIVE status, a fixed login type and empty
        /// feature and permission lists, so PermissionList ends up empty. SaveNewUserData is async
        /// void, so this call returns before its saving and navigation finish.
        /// </summary>
        public void CheckUserValidationSecret(string inputHtml)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(inputHtml) || !inputHtml.Contains("value"))
                {
                    return;
                }

            // Seven is the length of value=". An empty value attribute that ends the input leaves
            // exactly "> and stops here.
            var tokenSplit = inputHtml.Substring(inputHtml.IndexOf("value=\"") + 7);
            if (tokenSplit == "\">")
                {
                    return;
                }
            // Example: <input value="{id: abc123}"> gives {id: abc123}">. Cutting after the first
            // colon gives " abc123}">", then cutting at the last brace gives " abc123", which is
            // trimmed to abc123.
            var splitKey = tokenSplit.Substring(tokenSplit.IndexOf(":") + 1);
            // Input with no closing brace makes Substring throw; the outer catch absorbs it, so
            // nothing is saved.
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

        /// <summary>
        /// Ignores blank URLs, so SourceUrl keeps the last real address.
        /// </summary>
        public void DoWebViewNavigating(string url)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                SourceUrl = url;
            }
        }

        /// <summary>
        /// Turns ShowContent on and ShowProgress off once a navigation finishes. Nothing in this
        /// class turns the loader back on for later navigations.
        /// </summary>
        public void DoWebViewNavigated()
        {
            ShowContent = true;
            ShowProgress = false;
        }
    }
}
