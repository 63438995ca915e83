using System.Threading.Tasks;
using BRINOFEN.Base.Models.Auth;
using BRINOFEN.Base.Services.Interfaces;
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
		readonly IEventAggregator _eventAggregator;
		readonly INavigationService _navigationService;
		readonly IPageDialogService _dialogService;
		readonly IErrorLog _errorLog;

		public AuthService(Repository contentRepository, IEventAggregator eventAggregator, IErrorLog errorLog)
			: this(contentRepository, eventAggregator, null, null, errorLog)
		{
		}

		public AuthService(Repository contentRepository, IEventAggregator eventAggregator, INavigationService navigationService, IPageDialogService dialogService, IErrorLog errorLog)
		{
			_contentRepository = contentRepository;
			_eventAggregator = eventAggregator;
			_navigationService = navigationService;
			_dialogService = dialogService;
			_errorLog = errorLog;
		}

		// Not written yet: no server call, so no response.
		public Task<AuthResponse> AuthenticateAndAuthorizeUser(string credentialOne, string credentialTwo) => Task.FromResult<AuthResponse>(null);

		// Not written yet: no server call, so no status.
		public Task<UserStatusResponse> CheckUserStatus(string userId, string userToken) => Task.FromResult<UserStatusResponse>(null);
	}
}
