using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Infrastructure;
using BRINOFEN.Base.Messages;
using BRINOFEN.Base.Models;
using BRINOFEN.Base.Services;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace BRINOFEN.Base.ViewModels.Content
{
	/// <summary>
	/// Carousel of the child nodes of a folder (nodeId, or the parent of goToarticleId), and the pages its articles open.
	/// </summary>
	public class MasterCarouselViewModel : BaseViewModel, IDestructible
	{
		private readonly Repository _contentRepository;
		private readonly IEventAggregator _eventAggregator;
		private readonly ContentManager _contentManager;
		private string _nodeId;
		private ObservableCollection<NodeBase> _items = new ObservableCollection<NodeBase>();
		private int _position;
		private readonly List<SubscriptionToken> _subscriptions;
		private bool _accessChecked;

		public MasterCarouselViewModel(INavigationService navigationService, Repository contentRepository, IEventAggregator eventAggregator, ContentManager contentManager)
			: base(navigationService)
		{
			_contentRepository = contentRepository;
			_eventAggregator = eventAggregator;
			_contentManager = contentManager;

			_subscriptions = new List<SubscriptionToken>
			{
				_eventAggregator.GetEvent<OpenVideoPlayerPageEvent>().Subscribe(link => Open("VideoPlayerPage", "videoLink", link)),
				_eventAggregator.GetEvent<LoadExternalWebContentEvent>().Subscribe(url => Open("ExternalWebContentPage", "url", url)),
				_eventAggregator.GetEvent<OpenExternalContentInNativeBrowserEvent>().Subscribe(HandleOpenInNativeBrowser),
				_eventAggregator.GetEvent<LoadReferenceEvent>().Subscribe(HandleLoadReference),
				_eventAggregator.GetEvent<OpenImageGalleryEvent>().Subscribe(HandleOpenImageGallery),
				_eventAggregator.GetEvent<SetCarouselPositionByIndexEvent>().Subscribe(HandleSetPosition),
				_eventAggregator.GetEvent<ReloadCarouselContentEvent>().Subscribe(_ => ReloadItems()),
				_eventAggregator.GetEvent<UpdateRootTemplateAfterDownloadFromMenu>().Subscribe(ReloadItems),
				_eventAggregator.GetEvent<ShouldGestureBeEnabledInsideCarousel>().Subscribe(PublishGesture)
			};
		}

		/// <summary>
		/// Its page was removed by a navigation: the carousel stops reacting to events.
		/// </summary>
		public void Destroy()
		{
			_subscriptions.ForEach(s => s.Dispose());
		}

		public ObservableCollection<NodeBase> Items
		{
			get { return _items; }
			set { SetProperty(ref _items, value); }
		}

		public int Position
		{
			get { return _position; }
			set
			{
				if (SetProperty(ref _position, value))
				{
					PublishGesture();
					CheckAccess();
				}
			}
		}

		/// <summary>
		/// nodeId "root" is the stored RootNodeId; positionNodeId or goToarticleId picks the item shown first.
		/// </summary>
		public override void Initialize(INavigationParameters parameters)
		{
			string positionNodeId = null;
			if (parameters.ContainsKey("goToarticleId"))
			{
				positionNodeId = (string)parameters["goToarticleId"];
				_nodeId = _contentRepository.GetParentFolderForNodeId(positionNodeId)?.Id;
			}
			else
			{
				_nodeId = (string)parameters["nodeId"];
				if (_nodeId == MXConstants.ROOT_NODE)
				{
					_nodeId = _contentRepository.GetRootNodeId();
				}
				if (parameters.ContainsKey("positionNodeId"))
				{
					positionNodeId = (string)parameters["positionNodeId"];
				}
			}
			Title = parameters.ContainsKey("nodeTitle") ? (string)parameters["nodeTitle"] : _contentRepository.GetFolderName(_nodeId)?.Name;
			LoadItems(positionNodeId);
			_accessChecked = false;
		}

		/// <summary>
		/// Shown (again): the pages that guard themselves with these flags are closed. Access is checked when the
		/// carousel is first shown after Initialize (not on coming back, e.g. from a closed LoginPage). An offline start
		/// ("connection=no") with nothing to show opens NoConnectionPage; so does an issue not downloaded yet (structure
		/// only) when offline, else it is downloaded.
		/// </summary>
		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
			Application.Current.Properties["IsExternalWebPageDisplayed"] = false;
			Application.Current.Properties["IsReferencePoppOpen"] = false;
			Application.Current.Properties["IsImageGalerryOpen"] = false;
			PublishGesture();
			if (!_accessChecked)
			{
				_accessChecked = true;
				CheckAccess();
			}
			var folder = parameters.ContainsKey("nodeId") ? _contentRepository.GetFolder(_nodeId) : null;
			var notDownloaded = folder != null && folder.IsMasterFolder && !folder.IsDownloaded;
			if ((string)parameters["connection"] == "no" && Items.Count == 0 || notDownloaded && !NetworkService.CheckNetworkStatus())
			{
				await _navigationService.NavigateAsync("NoConnectionPage");
			}
			else if (notDownloaded)
			{
				await DownloadIssue();
			}
		}

		/// <summary>
		/// Counts the attempt, downloads the issue, has every carousel reload and checks access to the item shown; a failure
		/// shows the update failure text.
		/// </summary>
		private async Task DownloadIssue()
		{
			Application.Current.Properties["DownloadAttemptsCount"] = (int)Application.Current.Properties["DownloadAttemptsCount"] + 1;
			if (await _contentManager.DownloadFolder(_nodeId))
			{
				_eventAggregator.GetEvent<UpdateRootTemplateAfterDownloadFromMenu>().Publish();
				CheckAccess();
			}
			else
			{
				await _navigationService.NavigateAsync("GenericInfoPage", new NavigationParameters { { "key_title", "" }, { "key_message", "We couldn't update the content." } });
			}
		}

		private void ReloadItems()
		{
			LoadItems(Items.Count > Position ? Items[Position].Id : null);
		}

		private void LoadItems(string positionNodeId)
		{
			var fileAccessService = DependencyService.Get<IFileAccessService>();
			var items = new ObservableCollection<NodeBase>();
			_position = 0;
			foreach (var child in _contentRepository.GetChildrenNodeIdAndTableName(_nodeId))
			{
				NodeBase node;
				if (child.TableName == "Folder")
				{
					node = new FolderNode(child.NodeId, _contentRepository.GetFolderName(child.NodeId)?.Name, _eventAggregator);
				}
				else if (child.TableName == "ArticlePdf")
				{
					node = new ArticlePdf(child.NodeId, _eventAggregator, fileAccessService);
				}
				else
				{
					node = new ArticleHtml(child.NodeId, _eventAggregator, fileAccessService);
					node.IsFreeContent = _contentRepository.GetArticleHtml(child.NodeId)?.IsFreeContent == true;
				}
				if (child.NodeId == positionNodeId)
				{
					_position = items.Count;
				}
				items.Add(node);
			}
			Items = items;
		}

		/// <summary>
		/// Paid articles ask for a signed-in user (MXMasterDetailPageViewModel opens LoginPage).
		/// </summary>
		private void CheckAccess()
		{
			if (Position < Items.Count && !(Items[Position] is FolderNode))
			{
				_eventAggregator.GetEvent<AuthenticationRequiredEvent>().Publish(Items[Position].IsFreeContent);
			}
		}

		private void PublishGesture()
		{
			_eventAggregator.GetEvent<ToggleIsGestureEnabledEvent>().Publish(new CarouselPositionMessage { CarouselPosition = Position });
		}

		private void HandleSetPosition(int index)
		{
			if (index >= 0 && index < Items.Count)
			{
				Position = index;
			}
		}

		private async void Open(string page, string key, string value)
		{
			await _navigationService.NavigateAsync(page, new NavigationParameters { { key, value } });
		}

		private void HandleOpenInNativeBrowser(string link)
		{
			Device.OpenUri(new Uri(link));
		}

		private async void HandleLoadReference(LoadReferenceMessage message)
		{
			await _navigationService.NavigateAsync("ViewReferencePopupPage", new NavigationParameters { { "articleId", message.ArticleId }, { "referenceId", message.ReferenceId } });
		}

		private async void HandleOpenImageGallery(ImageGalleryArticleAndSelectedImageIdsMessage message)
		{
			await _navigationService.NavigateAsync("ImageGalleryPage", new NavigationParameters { { "articleId", message.ArticleId }, { "selectedImageId", message.SelectedImageId } });
		}
	}
}
