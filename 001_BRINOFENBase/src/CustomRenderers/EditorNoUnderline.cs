/*
 * Editor subclass declaring no members; it differs from Editor only by type.
 */
using Xamarin.Forms;

namespace BRINOFEN.Base.CustomRenderers
{
	public class EditorNoUnderline : Editor
	{
	}
}
