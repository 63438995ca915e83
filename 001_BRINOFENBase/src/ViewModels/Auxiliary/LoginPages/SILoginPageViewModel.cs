/*
 * Finishes a login once the base login view model has an auth response and a user status. An empty
 * user id or a non-LIVE status ends at a GenericInfoPage error. Otherwise the local AppUser is
 * inserted or updated and analytics user properties are set. The first feature string is stored as
 * single sign-on platform links in the Settings table. The second feature string, if present, goes
 * to the repository as membership card data, and then the page navigates back. Commands for email
 * and phone come with it, along with the Platforms and MembershipCardData shapes.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using BRINOFEN.Base.Models.Analytic;
using BRINOFEN.Base.Models.Auth;
using BRINOFEN.Base.Models.Profile;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.Auxiliary.LoginPages
{
    public class SILoginPageViewModel : BaseLoginPageViewModel
    {
        /// <summary>
        /// Kept in its own field for PushUserProperty, which sets analytics user properties after
        /// the user record is saved.
        /// </summary>
        readonly IAnalytics _analytics;

        public SILoginPageViewModel(INavigationService navigationService,
            Repository contentRepository,
            IEventAggregator eventAggregator,
            IAnalytics analytics,
            INetworkService networkService,
            IPageDialogService dialogService,
            IErrorLog errorLog)
            : base(navigationService, contentRepository, eventAggregator, analytics, networkService, dialogService, errorLog)
        {
            _analytics = analytics;
            SendEmail = new DelegateCommand<string>(DoSendEmail);
            CallNumber = new DelegateCommand<string>(DoCallNumber);
        }

        public DelegateCommand<string> SendEmail { get; set; }
        public DelegateCommand<string> CallNumber { get; set; }

        /// <summary>
        /// The order is: validate the id, then the status, then save the user, then store links and
        /// card data, then report success and go back. Each failure path reports PushEvent(false)
        /// and leaves all stored data untouched.
        /// </summary>
        public override async void SaveNewUserData(AuthResponse authResponse, UserStatusResponse userStatus)
        {
            try
            {
                // A null or empty UserId is treated as failed credentials.
                if (string.IsNullOrEmpty(authResponse.UserId))
                {
                    var errorParams = new NavigationParameters();
                    errorParams.Add("key_message", "We could not verify the credentials you have input. Please, try again.");
                    errorParams.Add("key_title", "Invalid Credentials");

                    // The cast needs these resource keys to hold a bool. The action titles and
                    // parameters are read from app resources only when the matching flag is true.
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
                    // Any status other than LIVE returns early, so a user without a live
                    // subscription is never saved.
                    if (authResponse.Status != (int)AuthStatus.StatusTypes.LIVE)
                    {
                        var errorParams = new NavigationParameters();
                        errorParams.Add("key_message", "We can't find an active subscription for these login details. Please contact: ");
                        errorParams.Add("key_title", "Invalid subscription");

                        errorParams.Add("HasPrimaryAction", true);
                        errorParams.Add("PrimaryActionTitle", "info@guild.example");
                        errorParams.Add("PrimaryActionParameter", "info@guild.example");

                        PushEvent(false);
                        await _navigationService.NavigateAsync("GenericInfoPage", errorParams);
                        return;
                    }

                    // An existing record is updated in place, so its email, membership id and
                    // login type stay as they were. A new record gets empty email and membership
                    // id strings.
                    var user = _contentRepository.GetUserForUserId(authResponse.UserId);
                    if (user == null)
                    {
                        // IsAuthorized always evaluates to true here, because non-LIVE statuses
                        // returned above.
                        AppUser newUser = new AppUser
                        {
                            Id = authResponse.UserId,
                            IsAuthorized = authResponse.Status == (int)AuthStatus.StatusTypes.LIVE,
                            IsCurrentUser = true,
                            LastAuth = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff"),
                            UserEmail = string.Empty,
                            RpsMembershipId = string.Empty,
                            UserToken = authResponse.UserToken,
                            LoginType = authResponse.LoginType,
                            PermissionList = string.Join("_", userStatus.Permissions)
                        };

                        if (DateTime.UtcNow.Year == 2020)
                        {
                            newUser.CPDYear = (DateTime.UtcNow.Year - 1).ToString();
                            newUser.ActiveCPDYear = DateTime.UtcNow.Year.ToString();
                        }
                        else
                        {
                            // In year N, CPDYear becomes N-1 and ActiveCPDYear becomes N, both as
                            // strings.
                            newUser.CPDYear = (DateTime.UtcNow.Year - 1).ToString();
                            newUser.ActiveCPDYear = DateTime.UtcNow.Year.ToString();
                        }

                        // The insert happens before PushUserProperty, so analytics is only told
                        // about a user who was stored.
                        _contentRepository.InsertUserInfo(newUser);
                        // track user property
                        PushUserProperty(newUser.Id, newUser.LoginType);
                    }
                    else
                    {
                        
                        user.UserToken = authResponse.UserToken;
                        user.IsAuthorized = authResponse.Status == (int)AuthStatus.StatusTypes.LIVE;
                        user.IsCurrentUser = true;
                        // LastAuth is UTC text with seven fractional-second digits, so lexical
                        // order matches time order.
                        user.LastAuth = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff");                        
                        // Permissions are joined with underscores, so ["A","B"] becomes "A_B" and
                        // an empty list becomes "". A null list would make string.Join throw,
                        // which the catch below logs.
                        user.PermissionList = string.Join("_", userStatus.Permissions);

                        if (DateTime.UtcNow.Year == 2020)
                        {
                            user.CPDYear = (DateTime.UtcNow.Year - 1).ToString();
                            user.ActiveCPDYear = DateTime.UtcNow.Year.ToString();
                        }
                        else
                        {
                            user.CPDYear = (DateTime.UtcNow.Year - 1).ToString();
                            user.ActiveCPDYear = DateTime.UtcNow.Year.ToString();
                        }

                        _contentRepository.UpdateUserInfo(user);

                        // track user property
                        PushUserProperty(user.Id, user.LoginType);
                    }

                    // Runs for every successful login. It returns at once when Features is null or
                    // empty.
                    StoreSSOLinks(userStatus.Features);

                    // check if we need to store membership card data
                    if (userStatus.Features != null && userStatus.Features.Count > 1)
                    {
                        // Only the second feature string is card data. The first is the platform
                        // JSON read by StoreSSOLinks.
                        StoreMembershipCardData(authResponse.UserId, userStatus.Features[1]);
                    }

                    PushEvent(true);
                    await _navigationService.GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                // The message and stack trace are posted to the error log, and the exception is
                // then thrown again so it still surfaces.
                await _errorLog.PostErrorMessage(_contentRepository, ex.Message, ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// This is async void, so SaveNewUserData does not wait for it, and navigation back can
        /// happen before the card data is written.
        /// </summary>
        private async void StoreMembershipCardData(string userId, string memberCardJson)
        {
            await _contentRepository.UpdateUserPermissionListAsync(userId, memberCardJson);
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a SQL string literal; for example
        /// O'Neil becomes O''Neil. Null stays null, and concatenating null yields empty text, so a
        /// missing platform is stored as ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// The first feature is read as Platforms JSON. For each of the four keys,
        /// securityinstitute, pdp, pld and hl, any existing Settings row is deleted before the new
        /// value is inserted. The key names come from app resources, and brivolin is not stored.
        /// </summary>
        private void StoreSSOLinks(List<string> features)
        {
            if (features == null || features.Count == 0)
            {
                return;
            }
            Platforms platforms = JsonConvert.DeserializeObject<Platforms>(features.FirstOrDefault());

            string siDeleteSql = "DELETE FROM Settings WHERE [Key] ='" + (string)Application.Current.Resources["securityinstitutePlatformKey"] + "'";
            _contentRepository.ExecuteSQLCommand(siDeleteSql);

            string siSSOSql = "INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('" + (string)Application.Current.Resources["securityinstitutePlatformKey"] + "', '" + EscapeSql(platforms.securityinstitute) + "')";
            _contentRepository.ExecuteSQLCommand(siSSOSql);


            string pdpDeleteSql = "DELETE FROM Settings WHERE [Key] ='" + (string)Application.Current.Resources["pdpPlatformKey"] + "'";
            _contentRepository.ExecuteSQLCommand(pdpDeleteSql);

            string pdpSSOSql = "INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('" + (string)Application.Current.Resources["pdpPlatformKey"] + "', '" + EscapeSql(platforms.pdp) + "')";
            _contentRepository.ExecuteSQLCommand(pdpSSOSql);


            string pldDeleteSql = "DELETE FROM Settings WHERE [Key] ='" + (string)Application.Current.Resources["pldPlatformKey"] + "'";
            _contentRepository.ExecuteSQLCommand(pldDeleteSql);

            string pldSSOSql = "INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('" + (string)Application.Current.Resources["pldPlatformKey"] + "', '" + EscapeSql(platforms.pld) + "')";
            _contentRepository.ExecuteSQLCommand(pldSSOSql);


            string hlDeleteSql = "DELETE FROM Settings WHERE [Key] ='" + (string)Application.Current.Resources["hlPlatformKey"] + "'";
            _contentRepository.ExecuteSQLCommand(hlDeleteSql);

            string hlSSOSql = "INSERT OR REPLACE INTO Settings ([Key], [Value]) VALUES('" + (string)Application.Current.Resources["hlPlatformKey"] + "', '" + EscapeSql(platforms.hl) + "')";
            _contentRepository.ExecuteSQLCommand(hlSSOSql);
        }


        void DoSendEmail(string email)
        {
            // On iOS the address goes to IEmailService with its "mailto:" prefix removed.
            // Elsewhere the string is opened as a URI unchanged, so it must already be a full
            // mailto: URI.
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
            // The number is prefixed with "tel:" so the platform's dialer handles it.
            Device.OpenUri(new Uri($"tel:{phoneNumber}"));
        }
        /// <summary>
        /// One AnalyticsEvent object is reused: it is sent once with the user id, then its key and
        /// value are overwritten and it is sent again with the login type.
        /// </summary>
        private void PushUserProperty(string userId, string userType)
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            analyticsEvent.Key = "user_authentication_id";
            analyticsEvent.Value = userId;
            _analytics.SetUserProperty(analyticsEvent);

            // use another property for type of user account
            analyticsEvent.Key = "user_type";
            analyticsEvent.Value = userType;
            _analytics.SetUserProperty(analyticsEvent);
        }
    }

    public class Platforms
    {
        /// <summary>
        /// Maps the hyphenated JSON name onto this property. The other properties bind by their own
        /// names.
        /// </summary>
        [JsonProperty(PropertyName = "security-institute")]
        public string securityinstitute { get; set; }
        public string pdp { get; set; }
        public string pld { get; set; }
        public string hl { get; set; }
        public string brivolin { get; set; }
    }

    public class MembershipCardData
    {
        public string FullName { get; set; }
        public string PostNoms { get; set; }
        public string Urn { get; set; }
        public string MembershipGrade { get; set; }
        public string ExpiryDate { get; set; }
    }
}
