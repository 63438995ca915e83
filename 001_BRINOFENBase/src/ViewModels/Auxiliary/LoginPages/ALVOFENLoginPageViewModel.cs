/*
 * Turns an authentication result into either an error page or a stored signed-in user, and offers
 * commands that open support email and phone links. SaveNewUserData is the entry point. An empty
 * user id sends the user to the generic info page after a failure event. Otherwise it saves a user
 * record, writes a token taken from the status features into the settings table and app
 * properties, raises a success event and navigates back. Several values are read from application
 * resources, so those keys must be defined for the login flow to run.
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

namespace BRINOFEN.Base.ViewModels.Auxiliary.LoginPages
{
    public class ALVOFENLoginPageViewModel : BaseLoginPageViewModel
    {
        /// <summary>
        /// Read once from the "contactSupportLink" resource when the view model is built, so later
        /// resource changes are not picked up.
        /// </summary>
        public string ContactUsUrl { get; set; }

        public DelegateCommand<string> SendEmail { get; set; }
        public DelegateCommand<string> CallNumber { get; set; }

        public ALVOFENLoginPageViewModel(INavigationService navigationService, Repository contentRepository, IEventAggregator eventAggregator,
            IAnalytics analytics, INetworkService networkService, IPageDialogService dialogService, IErrorLog errorLog) : base(navigationService, contentRepository, eventAggregator, analytics, networkService, dialogService, errorLog)
        {
            SendEmail = new DelegateCommand<string>(DoSendEmail);
            CallNumber = new DelegateCommand<string>(DoCallNumber);

            ContactUsUrl = (string)Application.Current.Resources["contactSupportLink"];
        }

        public override async void SaveNewUserData(AuthResponse authResponse, UserStatusResponse userStatus)
        {
            // A missing user id is treated as failed verification, and nothing is saved on this
            // path.
            if (string.IsNullOrEmpty(authResponse.UserId))
            {
                var parameters = new NavigationParameters
                    {
                        { "key_message", "We could not verify the credentials you have input. Please, try again." },
                        { "key_title", "Invalid Credentials" }
                    };

                // Each optional info-page button is switched on by a boolean app resource and adds
                // its flag, title and parameter as a group, so the page gets all three or none.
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

                // The failure event goes out before navigation starts, so listeners learn the
                // result while the page is still changing.
                PushEvent(false);
                await _navigationService.NavigateAsync("GenericInfoPage", parameters);
                return;
            }

            // LastAuth is the current UTC time with seven fractional-second digits. PermissionList
            // joins permissions with underscores, so ["read","write"] becomes "read_write". A null
            // Permissions list would make string.Join throw.
            var currentUser = new AppUser()
            {
                Id = authResponse.UserId,
                IsAuthorized = (authResponse.Status == (int)AuthStatus.StatusTypes.LIVE),
                IsCurrentUser = true,
                LastAuth = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"),
                UserEmail = string.Empty,
                RpsMembershipId = string.Empty,
                LoginType = authResponse.LoginType,
                UserToken = authResponse.UserToken,
                PermissionList = string.Join("_", userStatus.Permissions)
            };

            _contentRepository.SaveUserInfo(currentUser);
            StoreSSOLinks(userStatus.Features);

            // The success event and back navigation come only after the user and token are stored,
            // so code reacting to them can read the saved state.
            PushEvent(true);
            await _navigationService.GoBackAsync(); 
        }

        private void StoreSSOLinks(List<string> features)
        {
            if (features == null || features.Count == 0)
            {
                return;
            }

            // Only the third feature carries the token. ["a","b","tok"] stores "tok", while a list
            // of one or two entries stores nothing.
            if (features.Count >= 3)
            {
                var hwToken = features[2];
                
                // Deleting first clears any rows already under this key, so the insert that
                // follows leaves exactly one.
                var deleteExistingKeys = $"DELETE FROM Settings WHERE [Key] = '{(string)Application.Current.Resources["HighwireTokenKey"]}'";
                _contentRepository.ExecuteSQLCommand(deleteExistingKeys);

                var highwireKey = $"INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('{(string)Application.Current.Resources["HighwireTokenKey"]}', '{EscapeSqlValue(hwToken)}')";
                _contentRepository.ExecuteSQLCommand(highwireKey);

                // The same token is also put in app properties under "UserAccessToken", alongside
                // the database copy.
                Application.Current.Properties["UserAccessToken"] = hwToken;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL string literal, e.g. it's
        /// becomes it''s. A null value stays null and renders as an empty literal in the
        /// interpolated command.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        private void DoSendEmail(string email)
        {
            // On iOS the address goes to the platform email service with the "mailto:" prefix
            // removed, plus two empty strings. Other platforms open the full string as a URI, so
            // the bound parameter must be a complete mailto: link.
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
            // Prefixes "tel:" so the system opens the value as a phone link, e.g. 5550100 becomes
            // tel:5550100.
            Device.OpenUri(new Uri("tel:" + phoneNumber));
        }
    }
}
