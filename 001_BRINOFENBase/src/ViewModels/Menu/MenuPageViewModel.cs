/*
 * Supplies the master menu's items and turns a tapped item into a ContentMenuNavigationEvent. The
 * navigation itself is left to subscribers of that event.
 */
using System.Collections.Generic;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Messages;
using BRINOFEN.Base.Models.Structure;
using BRINOFEN.Base.ViewModels.MasterDetailRoot;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;

namespace BRINOFEN.Base.ViewModels.Menu
{
	/// <summary>
	/// Master menu: the folders under the stored root node, each opened through ContentMenuNavigationEvent.
	/// </summary>
	public class MenuPageViewModel : BaseViewModel
	{
		private readonly IEventAggregator _eventAggregator;

		public MenuPageViewModel(INavigationService navigationService, Repository contentRepository, IEventAggregator eventAggregator)
			: base(navigationService)
		{
			_eventAggregator = eventAggregator;
			// Read once at construction, so folders added later appear only in a new instance.
			Items = contentRepository.GetMenuItems(contentRepository.GetRootNodeId());
			OpenNode = new DelegateCommand<Structure>(DoOpenNode);
		}

		public List<Structure> Items { get; }

		public DelegateCommand<Structure> OpenNode { get; }

		private void DoOpenNode(Structure node)
		{
			// Only the node's id and name are sent.
			_eventAggregator.GetEvent<ContentMenuNavigationEvent>().Publish(new ContentNavigationMessage { NodeId = node.NodeId, NodeTitle = node.NodeName });
		}
	}
}
