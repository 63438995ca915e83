/*
 * Reports network availability by asking the system ConnectivityManager for the active network. A
 * missing network, or one that is not connected, counts as offline.
 */
using Android.App;
using Android.Net;
using BRINOFEN.Base.Services.Interfaces;

namespace PELLATIA.Droid.Services
{
    public class NetworkService_Android : INetworkService
    {
        public NetworkService_Android()
        {
        }

        public bool IsConnected()
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Application.ConnectivityService);
            var activeConnection = connectivityManager.ActiveNetworkInfo;
            return (activeConnection != null) && activeConnection.IsConnected;
        }
    }
}
