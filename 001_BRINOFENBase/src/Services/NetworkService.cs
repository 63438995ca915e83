/*
 * Reports whether the device is online through the registered INetworkService.
 */
using BRINOFEN.Base.Services.Interfaces;
using Xamarin.Forms;

namespace BRINOFEN.Base.Services
{
	public static class NetworkService
	{
		public static bool CheckNetworkStatus() => DependencyService.Get<INetworkService>().IsConnected();
	}
}
