/*
 * Turns an authentication result into either an error page or a stored signed-in user, and offers
 * commands that open email and phone links. SaveNewUserData sends an empty user id to the generic
 * info page after a failure event. Otherwise it saves a user record built from the response and
 * the permission list, raises a success event and navigates back. Titles and parameters for the
 * optional info-page buttons come from application resources.
 */
using Prism;
using Prism.Commands;
using Prism.Services;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.Models.Profile;
using BRINOFEN.Base.Models.Auth;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using System;

namespace BRINOFEN.Base.ViewModels.Auxiliary.LoginPages
{
    public class GARRALINLoginPageViewModel : BaseLoginPageViewModel
    {
        public DelegateCommand<string> SendEmail { get; set; }
        public DelegateCommand<string> CallNumber { get; set; }

        public GARRALINLoginPageViewModel(INavigationService navigationService, Repository contentRepository, IEventAggregator eventAggregator,
            IAnalytics analytics, INetworkService networkService, IPageDialogService dialogService, IErrorLog errorLog) : base(navigationService, contentRepository, eventAggregator, analytics, networkService, dialogService, errorLog)
        {
            SendEmail = new DelegateCommand<string>(DoSendEmail);
            CallNumber = new DelegateCommand<string>(DoCallNumber);
        }

        public override async void SaveNewUserData(AuthResponse authResponse, UserStatusResponse userStatus)
        {
            // No user id means verification failed, and nothing is stored on this path.
            if (string.IsNullOrEmpty(authResponse.UserId))
            {
                var parameters = new NavigationParameters
                    {
                        { "key_message", "We could not verify the credentials you have input. Please, try again." },
                        { "key_title", "Invalid Credentials" }
                    };

                // Each optional button is enabled by a boolean app resource and adds its flag,
                // title and parameter together, so the page gets all three or none.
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

            // No user token is copied onto this record. IsAuthorized is true only when Status
            // equals LIVE. Permissions are joined with underscores, so ["a","b"] gives "a_b".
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

            // The event and back navigation follow the save, so listeners see the stored user.
            PushEvent(true);
            await _navigationService.GoBackAsync();
        }

        private void DoSendEmail(string email)
        {
            // On iOS the platform email service gets the address with "mailto:" stripped. Other
            // platforms open the string as a URI, so it must be a full mailto: link.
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
            // Builds a tel: URI from the raw number, e.g. 5550100 becomes tel:5550100. Characters
            // that Uri rejects make the constructor throw.
            Device.OpenUri(new Uri("tel:" + phoneNumber));
        }
    }
}
