/*
 * Reports whether the device currently has a network connection.
 */
namespace BRINOFEN.Base.Services.Interfaces
{
    public interface INetworkService
    {
        bool IsConnected();
    }
}
