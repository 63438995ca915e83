/*
 * Sends sign-in and status checks to the auth server. Each call creates a new HttpService with the
 * error log and repository, serialises an anonymous object to JSON and passes it with the URL that
 * ServiceUrl resolves for the given key. Both methods return HttpService's task as it is, so its
 * result and faults go straight to the caller.
 */
using System.Threading.Tasks;
using BRINOFEN.Base.Models.Auth;
using BRINOFEN.Base.Services.Interfaces;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace BRINOFEN.Base.Services
{
	/// <summary>
	/// Signs users in and checks their status with the auth server; null means it could not be reached.
	/// </summary>
	public class AuthService
	{
		readonly Repository _contentRepository;
		readonly IErrorLog _errorLog;

		/// <summary>
		/// Delegates to the fuller constructor with null navigation and dialog services.
		/// </summary>
		public AuthService(Repository contentRepository, IEventAggregator eventAggregator, IErrorLog errorLog)
			: this(contentRepository, eventAggregator, null, null, errorLog)
		{
		}

		public AuthService(Repository contentRepository, IEventAggregator eventAggregator, INavigationService navigationService, IPageDialogService dialogService, IErrorLog errorLog)
		{
			_contentRepository = contentRepository;
			_errorLog = errorLog;
		}

		/// <summary>
		/// credentialOne is sent as Username and credentialTwo as Password.
		/// </summary>
		public Task<AuthResponse> AuthenticateAndAuthorizeUser(string credentialOne, string credentialTwo) =>
			new HttpService(_errorLog, _contentRepository).AuthUser(ServiceUrl.Get("AUTH_URL"), JsonConvert.SerializeObject(new { Username = credentialOne, Password = credentialTwo }));

		public Task<UserStatusResponse> CheckUserStatus(string userId, string userToken) =>
			new HttpService(_errorLog, _contentRepository).CheckUserStatus(ServiceUrl.Get("AUTH_USER_STATUS_URL"), JsonConvert.SerializeObject(new { UserId = userId, UserToken = userToken }));
	}
}
