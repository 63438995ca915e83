using System;
using System.Threading.Tasks;
using BRINOFEN.Base.Services.Interfaces;
using Prism.Events;

namespace BRINOFEN.Base.Services.UserData
{
	/// <summary>
	/// Keeps the current user's UserContent in step with the server.
	/// </summary>
	public class BaseUserDataManager
	{
		readonly Repository _contentRepository;
		readonly IEventAggregator _eventAggregator;
		readonly IErrorLog _errorLog;

		public BaseUserDataManager(Repository contentRepository, IEventAggregator eventAggregator, IErrorLog errorLog)
		{
			_contentRepository = contentRepository;
			_eventAggregator = eventAggregator;
			_errorLog = errorLog;
		}

		// Not written yet.
		public Task SyncUserData() => throw new NotImplementedException();
	}
}
