/*
 * Interface with no members, so implementing it adds no obligations.
 */
namespace BRINOFEN.Base.Models.Content
{
    public interface IContent
    {
    }
}
