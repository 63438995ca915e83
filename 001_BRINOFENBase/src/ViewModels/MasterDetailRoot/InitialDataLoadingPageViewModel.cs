/*
 * Runs the startup page. When online, it executes migration scripts; if they ran or no root node
 * id is stored, it downloads the initial data pack for each content type listed in app resources
 * while the optional onboarding wizard slides are shown. IsDownloadingInitialContent and
 * IsWizardDisplayed link the download to the wizard: closing the wizard mid-download only hides
 * it, and when the download ends with the wizard hidden the page moves on to the main carousel.
 * With nothing to download, or when offline, it moves on at once.
 */
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Infrastructure;
using BRINOFEN.Base.Models;
using BRINOFEN.Base.Models.Enums;
using BRINOFEN.Base.Models.Interfaces;
using BRINOFEN.Base.Models.StartupWizard;
using BRINOFEN.Base.Services;
using BRINOFEN.Base.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.MasterDetailRoot
{
	public class InitialDataLoadingPageViewModel : BaseViewModel
	{
		public readonly Repository _contentRepository;
		private readonly IDeviceInfo _deviceInfo;
		public readonly IEventAggregator _eventAggregator;
		private readonly IAnalytics _analytics;
		private readonly IPageDialogService _dialogService;
		private readonly InAppPurchaseService _inAppPurchaseService;
        private readonly IErrorLog _errorLog;

		public const string PAGE_NAME = "InitialDataLoadingPage";

		private readonly string _inAppPurchase = "InAppPurchse";
		private int _position;
		private string _buttonText;
		private ObservableCollection<NodeBase> _items;
		private double _carouselHeight;
		private double _screenWidth;
		private double _screenHeight;
		private bool _isWizardDisplayed;

		public InitialDataLoadingPageViewModel(INavigationService navigationService,
			Repository contentRepository,
			IEventAggregator eventAggregator,
			InAppPurchaseService inAppPurchaseService,
			IAnalytics analytics,
			IDeviceInfo deviceInfo,
			IPageDialogService dialogService,
            IErrorLog errorLog) : base(navigationService)
		{
			_contentRepository = contentRepository;
			_eventAggregator = eventAggregator;
			_inAppPurchaseService = inAppPurchaseService;
			_analytics = analytics;
			_deviceInfo = deviceInfo;
			_dialogService = dialogService;
            _errorLog = errorLog;

			GoToRoot = new DelegateCommand(DoGoToRoot);
			GoToNextSlide = new DelegateCommand(DoGoToNextSlide);

			IsDownloadingInitialContent = false;
			// The carousel gets the screen height less 180; for example, a height of 800 gives
			// 620.
			CarouselHeight = _deviceInfo.ScreenHeight - 80 - 100;
			ButtonText = "Next";
			ScreenWidth = _deviceInfo.ScreenWidth;
			ScreenHeight = _deviceInfo.ScreenHeight;
			Items = GetWizardItems();
		}

		public int Position
		{
			get { return _position; }
			set { SetProperty(ref _position, value); }
		}

		public string ButtonText
		{
			get { return _buttonText; }
			set { SetProperty(ref _buttonText, value); }
		}

		public ObservableCollection<NodeBase> Items
		{
			get { return _items; }
			set { SetProperty(ref _items, value); }
		}

		public double CarouselHeight
		{
			get { return _carouselHeight; }
			set { SetProperty(ref _carouselHeight, value); }
		}

		public double ScreenWidth
		{
			get { return _screenWidth; }
			set { SetProperty(ref _screenWidth, value); }
		}

		public double ScreenHeight
		{
			get { return _screenHeight; }
			set { SetProperty(ref _screenHeight, value); }
		}

		public bool IsWizardDisplayed
		{
			get { return _isWizardDisplayed; }
			set { SetProperty(ref _isWizardDisplayed, value); }
		}

		public bool IsDownloadingInitialContent { get; set; }

		public DelegateCommand GoToRoot { get; set; }

		public DelegateCommand GoToNextSlide { get; set; }

		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
            try
            {
				// This parameter only shows the wizard again, subject to the DisplayStartupWizard
				// resource, with no migrations, downloads or navigation; closing the last slide
				// later runs DoGoToRoot.
				if (parameters != null && parameters.ContainsKey("showOnboardingScreens"))
				{
					IsWizardDisplayed = (bool)Application.Current.Resources["DisplayStartupWizard"];
					return;
				}

				if (NetworkService.CheckNetworkStatus())
				{
					//Perform migration scripts to handle new changes
					MigrationManager migrationManager = new MigrationManager(_contentRepository);
					// The migration result and a blank root node id are the two conditions that
					// trigger a fresh download below.
					bool isMigrationExecuted = migrationManager.ExecuteMigrationScripts();
					bool isParentNodeIdMissing = string.IsNullOrWhiteSpace(_contentRepository.GetRootNodeId());

					var contentManager = new ContentManager(_contentRepository, _eventAggregator, _analytics, _dialogService, _errorLog);

					//Download of initial data
					if (isMigrationExecuted || isParentNodeIdMissing)
					{
						IsWizardDisplayed = (bool)Application.Current.Resources["DisplayStartupWizard"];
						IsDownloadingInitialContent = true;
						var contentTypes = GetCurrentAppContentTypes();

						// Packs are downloaded one after another, in the order the types are
						// listed.
						foreach (var item in contentTypes)
						{
							await contentManager.DownloadInitialDataPack(item);
						}
						IsDownloadingInitialContent = false;
						//Go to main area if user skipped the startup wizard
						if(!IsWizardDisplayed)
						{
							DoGoToRoot();
						}
					}
					else
					{
						DoGoToRoot();
					}
					contentManager = null;
				}
				else
				{
					DoGoToRoot();
				}
			}
			catch (Exception ex)
			{
                // Failures, including an unknown content type name, are posted to both error logs
                // instead of being rethrown; closing the slides then leaves this page.
                IsDownloadingInitialContent = false;
                await _errorLog.PostErrorMessage(_contentRepository, ex.Message, ex.StackTrace);
                _errorLog.LogExceptionToService(ex);
            }
		}

		private async void DoGoToRoot()
		{
			// While content is downloading, closing the wizard just hides it, and OnNavigatedTo
			// navigates once the download finishes.
			if(IsDownloadingInitialContent)
			{
				IsWizardDisplayed = false;
				return;
			}

			string rootNode = MXConstants.ROOT_NODE;

			//Check if app is launched first time without internet connection
			if(!NetworkService.CheckNetworkStatus())
			{
				// Offline, the absolute path rebuilds the stack with the master carousel at the
				// root node and passes connection=no.
				await _navigationService.NavigateAsync("/MXMasterDetailPage/BaseNavigationPage/MasterCarousel?nodeId="+rootNode+"&connection=no");
			}
			else
			{
				// When this page is the whole navigation path, the app is sent to the master
				// carousel by an absolute path; otherwise going back returns to the page beneath.
				if(_navigationService.GetNavigationUriPath() == "/InitialDataLoadingPage")
				{
					await _navigationService.NavigateAsync("/MXMasterDetailPage/BaseNavigationPage/MasterCarousel?nodeId="+rootNode);
				}
				else
				{
					await _navigationService.GoBackAsync();
				}
			}
		}


		public void HandlePositionChanged(int position)
		{
			// For example, with 3 slides, position 2 shows Close and positions 0 and 1 show Next.
			if (position == Items.Count - 1)
			{
				ButtonText = "Close";
				return;
			}

			ButtonText = "Next";
		}

		private void DoGoToNextSlide()
		{
			// For example, with 3 slides at position 2, 3 >= 3 so the wizard closes; with no
			// slides the first tap closes it.
			if (Position + 1 >= Items.Count)
			{
				DoGoToRoot();
				return;
			}

			Position++;
		}

		private List<ContentPublishingType> GetCurrentAppContentTypes()
		{
			// Each comma-separated entry must parse as a ContentPublishingType name, and the order
			// of the list becomes the download order.
			string[] supportedContentTypes = ((string)Application.Current.Resources["SupportedContentTypes"]).Split(new char[] { ',' });
			var types = new List<ContentPublishingType>();
			for (int i = 0; i < supportedContentTypes.Length; i++)
			{
				types.Add((ContentPublishingType)Enum.Parse(typeof(ContentPublishingType), supportedContentTypes[i]));
			}
			return types;
		}

		private ObservableCollection<NodeBase> GetWizardItems()
		{
			int pagesCount = (int)Application.Current.Resources["numberOfWizardPages"];
			var observCollection = new ObservableCollection<NodeBase>();
			// Slides are numbered from 1, so a count of 3 yields page numbers 1, 2 and 3, and a
			// count of 0 yields an empty collection.
			for (int i = 1; i <= pagesCount; ++i)
			{
				observCollection.Add((new WizardPage
				{
					PageNumber = i
				}));
			}
			return observCollection;
		}
	}
}
