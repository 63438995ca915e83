/*
 * Reports the device's model name as given by Android's Build.Model.
 */
using Android.OS;
using BRINOFEN.Base.Services.Interfaces;

namespace PELLATIA.Droid.Services
{
    public class DeviceInfoService_Android : IDeviceInfoService
    {
        public string GetDeviceName()
        {
            return Build.Model;
        }
    }
}
