/*
 * PostErrorMessage stores an error locally and then posts it as JSON together with the AuthId
 * resource; LogExceptionToService passes an exception to App Center Crashes.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BRINOFEN.Base.Services.Interfaces;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace BRINOFEN.Base.Services
{
	/// <summary>
	/// Keeps each error in the local ErrorLog table and posts it to the error-logging service.
	/// </summary>
	public class ErrorLogService : IErrorLog
	{
		public async Task PostErrorMessage(Repository repository, string message, string stackTrace)
		{
			var appId = (string)Application.Current.Resources["AuthId"];
			// This write sits outside the try, so a failing local write reaches the caller and the
			// post is skipped.
			repository.LogLocalError(message, stackTrace, appId);
			try
			{
				using (var client = new HttpClient())
				{
					var json = JsonConvert.SerializeObject(new { ExceptionMessage = message, StackTrace = stackTrace, AppId = appId });
					// The caller never learns of a failed post: the response goes unread and
					// exceptions are caught below.
					await client.PostAsync(ServiceUrl.Get("ErrorLoggingServiceUrl"), new StringContent(json, Encoding.UTF8, "application/json"));
				}
			}
			catch (Exception)
			{
			}
		}

		public void LogExceptionToService(Exception ex)
		{
			Crashes.TrackError(ex);
		}
	}
}
