/*
 * Supplies the device's name as a string.
 */
namespace BRINOFEN.Base.Services.Interfaces
{
    public interface IDeviceInfoService
    {
        string GetDeviceName();
    }
}
