/*
 * Menu modes; Root, the only member, is 0 and therefore the default.
 */
namespace BRINOFEN.Base.Models.Enums
{
    public enum MenuMode
    {
        Root
    }
}
