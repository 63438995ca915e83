using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
	/// <summary>
	/// Button drawn by the Android RoundedCornerButtonRenderer (plain buttons go to ThemedButton).
	/// </summary>
	public class RoundedCornerButton : Button
	{
	}
}
