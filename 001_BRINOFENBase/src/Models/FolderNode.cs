/*
 * Builds a folder's view each time LoadSelf runs. It fetches the child rows from
 * MXRepo.Repository, fills in each child's NodeName and binds the children to a text-cell list
 * under the folder name. A tapped row publishes ContentMenuNavigationAndPositionEvent naming this
 * folder and the tapped child's NodeId, which leaves navigation to the subscribers.
 */
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Messages;
using Prism.Events;
using Xamarin.Forms;

namespace BRINOFEN.Base.Models
{
	/// <summary>
	/// Folder shown in the carousel as the list of its children; a tapped child opens the folder's carousel at it.
	/// </summary>
	public class FolderNode : NodeBase
	{
		readonly IEventAggregator _eventAggregator;

		public FolderNode(string id, string name, IEventAggregator eventAggregator)
		{
			Id = id;
			Name = name;
			_eventAggregator = eventAggregator;
		}

		public string Name { get; }

		public override View LoadSelf()
		{
			var children = MXRepo.Repository.GetChildrenNodeIdAndTableName(Id);
			foreach (var child in children)
			{
				// Each name is read from the child's own table, with one lookup per child after
				// the child list is fetched.
				child.NodeName = MXRepo.Repository.GetNodeNameByIdAndTableName(child.NodeId, child.TableName);
			}
			var list = new ListView { ItemsSource = children, ItemTemplate = new DataTemplate(typeof(TextCell)) };
			list.ItemTemplate.SetBinding(TextCell.TextProperty, "NodeName");
			list.ItemTapped += (sender, e) => _eventAggregator.GetEvent<ContentMenuNavigationAndPositionEvent>().Publish(
				new ContentNavigationAndPositionMessage { NodeId = Id, NodeTitle = Name, NodeIdForPosition = ((Structure.Structure)e.Item).NodeId });
			return new StackLayout { Children = { new Label { Text = Name }, list } };
		}
	}
}
