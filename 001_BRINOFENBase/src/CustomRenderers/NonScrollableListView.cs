using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
	/// <summary>
	/// List view whose Android renderer hides the scroll bars.
	/// </summary>
	public class NonScrollableListView : ListView
	{
	}
}
