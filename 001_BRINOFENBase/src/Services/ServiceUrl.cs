using System;
using Xamarin.Forms;

namespace BRINOFEN.Base.Services
{
	/// <summary>
	/// Service address from the app resources; CMS_BASE_URL, when set, replaces its scheme and host.
	/// </summary>
	public static class ServiceUrl
	{
		public static string Get(string resourceKey)
		{
			var url = (string)Application.Current.Resources[resourceKey];
			var baseUrl = Environment.GetEnvironmentVariable("CMS_BASE_URL");
			return string.IsNullOrEmpty(baseUrl) ? url : new Uri(baseUrl).GetLeftPart(UriPartial.Authority) + new Uri(url).PathAndQuery;
		}
	}
}
