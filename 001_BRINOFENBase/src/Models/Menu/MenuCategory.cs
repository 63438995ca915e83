/*
 * Declares no members, so its instances carry no data.
 */
namespace BRINOFEN.Base.Models.Menu
{
    public class MenuCategory
    {
    }
}
