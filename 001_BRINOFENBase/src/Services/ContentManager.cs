using System;
using System.Threading.Tasks;
using BRINOFEN.Base.Models.Enums;
using BRINOFEN.Base.Services.Interfaces;
using Prism.Events;
using Prism.Services;

namespace BRINOFEN.Base.Services
{
	/// <summary>
	/// Downloads the first-run content packs and updates downloaded content.
	/// </summary>
	public class ContentManager
	{
		readonly Repository _contentRepository;
		readonly IEventAggregator _eventAggregator;
		readonly IAnalytics _analytics;
		readonly IPageDialogService _dialogService;
		readonly IErrorLog _errorLog;

		public ContentManager(Repository contentRepository, IEventAggregator eventAggregator, IAnalytics analytics, IErrorLog errorLog)
			: this(contentRepository, eventAggregator, analytics, null, errorLog)
		{
		}

		public ContentManager(Repository contentRepository, IEventAggregator eventAggregator, IAnalytics analytics, IPageDialogService dialogService, IErrorLog errorLog)
		{
			_contentRepository = contentRepository;
			_eventAggregator = eventAggregator;
			_analytics = analytics;
			_dialogService = dialogService;
			_errorLog = errorLog;
		}

		// Not written yet: nothing is updated, so it reports false.
		public Task<bool> UpdateContent(bool checkForNewContent) => Task.FromResult(false);

		// Not written yet.
		public Task DownloadInitialDataPack(ContentPublishingType type) => throw new NotImplementedException();
	}
}
