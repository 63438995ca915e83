/*
 * Returns a base URL string from its single Get method.
 */
namespace BRINOFEN.Base.Services.Interfaces
{
    public interface IBaseUrl
    {
        string Get();
    }
}
