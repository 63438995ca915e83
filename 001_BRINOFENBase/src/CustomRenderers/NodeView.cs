using BRINOFEN.Base.Models;
using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
	/// <summary>
	/// Shows the node in its BindingContext through the node's own LoadSelf.
	/// </summary>
	public class NodeView : ContentView
	{
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			Content = (BindingContext as NodeBase)?.LoadSelf();
		}
	}
}
