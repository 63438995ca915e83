/*
 * Declares no members, so its instances carry no data.
 */
namespace BRINOFEN.Base.Models.Content.Helpers
{
    public class WidgetContentNodes
    {
    }
}
