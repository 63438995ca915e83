/*
 * Returns the URL prefix that points at files in the app's assets folder.
 */
using BRINOFEN.Base.Services.Interfaces;
using Android.Webkit;

namespace PELLATIA.Droid.Services
{
    public class BaseUrl_Android : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
