/*
 * Wraps each server call the app makes, creating and disposing its own HttpClient per call. The
 * download methods post form-encoded fields and write the response bytes to a local file through
 * FileManager. The other methods post or get JSON and return either the body or a status. Failures
 * are logged through the injected error log, together with the content repository, and are handed
 * back as values rather than thrown. String methods return "Error: " plus a status code or
 * exception message, AuthUser and GenericGetJsonRequest return null, and CheckUserStatus returns a
 * response carrying a marker permission. ManagedDownloadFilePost layers retries on
 * DownloadFilePost by testing for that "Error: " prefix.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using BRINOFEN.Base.Models.Auth;
using BRINOFEN.Base.Models.Enums;
using BRINOFEN.Base.Models.User;

using Newtonsoft.Json;
using Xamarin.Forms;
using BRINOFEN.Base.Services.Interfaces;
using BRINOFEN.Base.Models.Content;
using System.Linq;

namespace BRINOFEN.Base.Services
{
	public class HttpService
	{
		/// <summary>
		/// Sandbox folder and file name for data pack downloads; DownloadFilePost uses them as
		/// parameter defaults and ManagedDownloadFilePost passes them explicitly.
		/// </summary>
		const string downloadsFolder = "DownloadsSandbox";
		const string dataPackZipName = "dataPack.zip";

		/// <summary>
		/// Both dependencies are only read; every failure branch passes _contentRepository to
		/// _errorLog.PostErrorMessage with a message and detail text.
		/// </summary>
		private readonly IErrorLog _errorLog;
		private readonly Repository _contentRepository;

		public HttpService(
			IErrorLog errorLog,
			Repository contentRepository)
		{
			_errorLog = errorLog;
			_contentRepository = contentRepository;
		}

		/// <summary>
		/// Calls DownloadFilePost up to three times, stopping at the first result without "Error:
		/// ". Trace of a server that keeps failing: attempt 1 fails and waits 4 s (retries=1),
		/// attempt 2 fails and waits (retries=2), attempt 3 fails and waits (retries=3), then the
		/// loop exits and the last error string is returned.
		/// </summary>
		public async Task<string> ManagedDownloadFilePost(
			string URL,
			ContentPublishingType contentType,
			int _dbVersion,
			object jsonObject = null
		)
		{
			string result = string.Empty;
			int retries = 0;
			do
			{
				result = await DownloadFilePost(URL, contentType, _dbVersion, jsonObject, downloadsFolder, dataPackZipName);
				retries++;

				if (result.Contains("Error: "))
				{
					// The pause runs after every failed attempt, including the third, before the
					// loop condition is checked.
					await Task.Delay(4000);
				}
			}
			while (result.Contains("Error: ") && retries < 3);
			return result;
		}

		/// <summary>
		/// Posts the fields p, contentType and DBVersion and saves the body to Directory/FileName.
		/// Only status 200 counts as success, so a 204 comes back as "Error: 204". A request that
		/// exceeds the two-minute timeout throws, and the catch turns that into "Error: " plus the
		/// exception message.
		/// </summary>
		public async Task<string> DownloadFilePost(
			string URL,
			ContentPublishingType contentType,
			int dbVersion,
			object jsonObject = null,
			string Directory = downloadsFolder,
			string FileName = dataPackZipName
		)
		{
			HttpClient client = null;
			try
			{
				client = new HttpClient
				{
					Timeout = TimeSpan.FromMinutes(2)
				};

				// With no jsonObject the "p" field is still sent, with an empty value.
				string jsonString = string.Empty;
				if (jsonObject != null)
				{
					jsonString = JsonConvert.SerializeObject(jsonObject);
				}

				var content = new FormUrlEncodedContent(
					new[]
					{
						new KeyValuePair<string, string> ("p", jsonString),
						new KeyValuePair<string, string> ("contentType", contentType.ToString()),
						new KeyValuePair<string, string> ("DBVersion", dbVersion.ToString()),
					}
				);

				using (HttpResponseMessage response = await client.PostAsync(URL, content))
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						using (HttpContent result = response.Content)
						{
							// The whole body is read into memory as a byte array before the file
							// is written.
							await FileManager.WriteBinaryFile(Directory, FileName, result.ReadAsByteArrayAsync().Result);
							return "OK";
						}
					}
					await _errorLog.PostErrorMessage(_contentRepository, "DownloadFilePost() - Unable to communicate with the server.", "Status code: " + ((int)response.StatusCode).ToString());
					return "Error: " + ((int)response.StatusCode).ToString();
				}
			}
			catch (Exception e1)
			{
				await _errorLog.PostErrorMessage(_contentRepository, e1.Message, e1.StackTrace);
				return "Error: " + e1.Message;
			}
			finally
			{
				// The null check covers a failure before the client was assigned; each method
				// below ends with the same step.
				client?.Dispose();
			}
		}

		/// <summary>
		/// Follows the same flow as DownloadFilePost, with five more fields; the bools go out as
		/// "True" or "False" via bool.ToString. No timeout is set here, so HttpClient's default of
		/// 100 seconds applies.
		/// </summary>
		public async Task<string> DownloadFilePostMD5Encoded(
			string URL,
			string Directory,
			string FileName,
			ContentPublishingType contentType,
			int dbVersion,
			bool isOnlyStructureRequest = true,
			bool hasImages = true,
			bool hasData = true,
			object jsonObject = null,
			bool isBetaVersionRequest = false,
			bool useFlatPlan = false
		)
		{
			HttpClient client = null;
			try
			{
				client = new HttpClient();
				string jsonString = string.Empty;
				if (jsonObject != null)
				{
					jsonString = JsonConvert.SerializeObject(jsonObject);
				}

				FormUrlEncodedContent content = new FormUrlEncodedContent(
					new[]
					{
						new KeyValuePair<string, string> ("p", jsonString),
						new KeyValuePair<string, string> ("contentType", contentType.ToString()),
						new KeyValuePair<string, string> ("isJustStructureRequest", isOnlyStructureRequest.ToString()),
						new KeyValuePair<string, string> ("hasImages", hasImages.ToString()),
						new KeyValuePair<string, string> ("hasData", hasData.ToString()),
						new KeyValuePair<string, string> ("useFlatPlan", useFlatPlan.ToString()),
						new KeyValuePair<string, string> ("isBetaVersionRequest", isBetaVersionRequest.ToString()),
						new KeyValuePair<string, string> ("DBVersion", dbVersion.ToString()),
					}
				);

				using (HttpResponseMessage response = await client.PostAsync(URL, content))
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						using (HttpContent result = response.Content)
						{
							await FileManager.WriteBinaryFile(Directory, FileName, result.ReadAsByteArrayAsync().Result);
							return "OK";
						}
					}
					await _errorLog.PostErrorMessage(_contentRepository, "DownloadFilePostMD5Encoded() - Unable to communicate with the server.", "Status code: " + ((int)response.StatusCode).ToString());
					return "Error: " + ((int)response.StatusCode).ToString();
				}
			}
			catch (Exception e1)
			{

				await _errorLog.PostErrorMessage(_contentRepository, e1.Message, e1.StackTrace);
				return "Error: " + e1.Message;
			}
			finally
			{
				client?.Dispose();
			}
		}

		/// <summary>
		/// Returns the raw response body on 200, so callers tell data from failure by the "Error: "
		/// prefix. DateTime.Parse uses the current culture; an unparseable or null timeStamp throws
		/// before any request is sent and returns "Error: " plus the exception message.
		/// </summary>
		public async Task<string> GetUserDataState(string URL, string userId, string timeStamp)
		{
			HttpClient client = null;
			try
			{
				client = new HttpClient();
				var content = new StringContent(
					JsonConvert.SerializeObject(
						new UserInfoRequestModel()
						{
							UserId = userId,
							TimeStamp = DateTime.Parse(timeStamp)
						}),
					Encoding.UTF8,
					"application/json"
				);
				using (HttpResponseMessage response = await client.PostAsync(URL, content))
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						using (HttpContent result = response.Content)
						{
							return await result.ReadAsStringAsync();
						}
					}
					else
					{
						await _errorLog.PostErrorMessage(_contentRepository, "Unable to communicate with the server.", "GetUserDataState(string URL, string userId, string timeStamp) - URL:" + URL + ",  userId:" + userId + ",  timeStamp:" + timeStamp + ",  Status code: " + ((int)response.StatusCode).ToString());
						return "Error: " + ((int)response.StatusCode).ToString();
					}
				}
			}
			catch (Exception e1)
			{
				await _errorLog.PostErrorMessage(_contentRepository, e1.Message, e1.StackTrace);
				return "Error: " + e1.Message;
			}
			finally
			{
				client?.Dispose();
			}
		}

		/// <summary>
		/// Posts an already serialized JSON payload and reports only "OK" or "Error: ..."; the
		/// response body is not read.
		/// </summary>
		public async Task<string> SendUserDataModelToServer(
			string URL,
			string userLoginType,
			string serializedPayload
		)
		{
			HttpClient client = null;
			try
			{
				client = new HttpClient();
				// These headers sit on a client that lives for this one call, so they never carry
				// over to other requests; the body's Content-Type comes from the StringContent.
				client.DefaultRequestHeaders.Add("ContentType", "application/json");
				client.DefaultRequestHeaders.Add("FromApp", "True");
				client.DefaultRequestHeaders.Add("UserType", userLoginType);

				var content = new StringContent(serializedPayload, Encoding.UTF8, "application/json");
				using (HttpResponseMessage response = await client.PostAsync(URL, content))
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						return "OK";
					}
					else
					{
						await _errorLog.PostErrorMessage(_contentRepository, "Unable to communicate with the server.", "SendUserDataModelToServer(string URL, string userLoginType, string serializedPayload) URL:" + URL + ", userLoginType:" + userLoginType + ", serializedPayload:" + serializedPayload + ",   Status code: " + ((int)response.StatusCode).ToString());
						return "Error: " + ((int)response.StatusCode).ToString();
					}
				}
			}
			catch (Exception e1)
			{
				await _errorLog.PostErrorMessage(_contentRepository, e1.Message, e1.StackTrace);
				return "Error: " + e1.Message;
			}
			finally
			{
				client?.Dispose();
			}
		}

		/// <summary>
		/// Works like SendUserDataModelToServer without the custom headers, returning the response
		/// body on 200.
		/// </summary>
		public async Task<string> GetUserDataModelFromServer(
			string URL,
			string serializedPayload
		)
		{
			HttpClient client = null;
			try
			{
				client = new HttpClient();

				var content = new StringContent(serializedPayload, Encoding.UTF8, "application/json");
				using (HttpResponseMessage response = await client.PostAsync(URL, content))
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						using (HttpContent result = response.Content)
						{
							return await result.ReadAsStringAsync();
						}
					}
					else
					{
						await _errorLog.PostErrorMessage(_contentRepository, "Unable to communicate with the server.", "GetUserDataModelFromServer(string URL, string serializedPayload) URL:" + URL + ", serializedPayload:" + serializedPayload + ", Status code: " + ((int)response.StatusCode).ToString());
						return "Error: " + ((int)response.StatusCode).ToString();
					}
				}
			}
			catch (Exception e1)
			{
				await _errorLog.PostErrorMessage(_contentRepository, e1.Message, e1.StackTrace);
				return "Error: " + e1.Message;
			}
			finally
			{
				client?.Dispose();
			}
		}

		public async Task<string> SendUserReport(
			string URL,
			object jsonObject = null
		)
		{
			HttpClient client = null;
			try
			{
				client = new HttpClient();

				// The body is jsonObject.ToString(), not a JsonConvert serialization, so the
				// object must already render as JSON text; null sends an empty body.
				var content = new StringContent(jsonObject?.ToString() ?? string.Empty, Encoding.UTF8, "application/json");
				using (HttpResponseMessage response = await client.PostAsync(URL, content))
				{
					if (response.StatusCode == HttpStatusCode.OK)
					{
						return "OK";
					}
					else
					{
						await _errorLog.PostErrorMessage(_contentRepository, "Unable to communicate with the server.", $"SendUserReport(string URL, object jsonObject = null) jsonObject:{jsonObject},  Status code: " + ((int)response.StatusCode).ToString());
						return "Error: " + ((int)response.StatusCode).ToString();
					}
				}
			}
			catch (Exception e1)
			{
				await _errorLog.PostErrorMessage(_contentRepository, e1.Message, e1.StackTrace);
				return "Error: " + e1.Message;
			}
			finally
			{
				client?.Dispose();
			}
		}

		/// <summary>
		/// Here any 2xx counts as success, and every failure returns null. A null jsonObject throws
		/// at ToString inside the try and also yields null.
		/// </summary>
		public async Task<AuthResponse> AuthUser(string URL, string jsonObject)
		{
			HttpClient client = null;
			try
			{
				client = new HttpClient();

				var content = new StringContent(jsonObject.ToString(), Encoding.UTF8, "application/json");
				client.DefaultRequestHeaders.Add("ContentType", "application/json");
				using (HttpResponseMessage response = await client.PostAsync(URL, content))
				{
					if (response.IsSuccessStatusCode)
					{
						AuthResponse ar = JsonConvert.DeserializeObject<AuthResponse>(
							await response.Content.ReadAsStringAsync());
						// LoginType is copied from the response's Email. If the body deserializes
						// to null, this line throws a NullReferenceException, which the catch
						// turns into a null result.
						ar.LoginType = ar.Email;
						return ar;
					}
					else
					{
						await _errorLog.PostErrorMessage(_contentRepository, "Unable to communicate with the server.", "AuthUser(string URL, string jsonObject) URL:" + URL + ",  Status code: " + ((int)response.StatusCode).ToString());
						return null;
					}
				}
			}
			catch (Exception e1)
			{
				await _errorLog.PostErrorMessage(_contentRepository, e1.Message, e1.StackTrace);
				return null;
			}
			finally
			{
				client?.Dispose();
			}
		}

		/// <summary>
		/// Never returns null. A non-success status yields a response whose only permission is
		/// "ServerProblem", and an exception yields "ErrorCheckingConnection", so callers check
		/// Permissions for these markers.
		/// </summary>
		public async Task<UserStatusResponse> CheckUserStatus(string URL, string jsonObject)
		{
			HttpClient client = null;
			try
			{
				client = new HttpClient();

				var content = new StringContent(jsonObject.ToString(), Encoding.UTF8, "application/json");
				client.DefaultRequestHeaders.Add("ContentType", "application/json");
				client.DefaultRequestHeaders.Add("User-Agent", "App");

				using (HttpResponseMessage response = await client.PostAsync(URL, content))
				{
					if (response.IsSuccessStatusCode)
					{
						return JsonConvert.DeserializeObject<UserStatusResponse>(
							await response.Content.ReadAsStringAsync());
					}
					else
					{
						await _errorLog.PostErrorMessage(_contentRepository, "Unable to communicate with the server.", "CheckUserStatus(string URL, string jsonObject) Status code: " + ((int)response.StatusCode).ToString());
						return new UserStatusResponse()
						{
							Permissions = new List<string>() { "ServerProblem" }
						};
					}
				}
			}
			catch (Exception e1)
			{
				await _errorLog.PostErrorMessage(_contentRepository, e1.Message, e1.StackTrace);
				return new UserStatusResponse()
				{
					Permissions = new List<string>() { "ErrorCheckingConnection" }
				};
			}
			finally
			{
				client?.Dispose();
			}
		}

		/// <summary>
		/// Sends a GET whose body is the given JSON text, empty by default. It returns the body on
		/// any 2xx, and null on a failed status, an exception or a null jsonObject.
		/// </summary>
		public async Task<string> GenericGetJsonRequest(
			string URL,
			string jsonObject = ""
		)
		{
			HttpClient client = null;
			try
			{
				client = new HttpClient();

				var content = new StringContent(jsonObject.ToString(), Encoding.UTF8, "application/json");
				client.DefaultRequestHeaders.Add("ContentType", "application/json");

				using (HttpResponseMessage response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Get, URL) { Content = content }))
				{
					if (response.IsSuccessStatusCode)
					{
						return await response.Content.ReadAsStringAsync();
					}
					else
					{
						await _errorLog.PostErrorMessage(_contentRepository, "Unable to communicate with the server.", "GenericGetJsonRequest(string URL, string jsonObject = \"\"), Status code: " + ((int)response.StatusCode).ToString());
						return null;
					}
				}
			}
			catch (Exception e1)
			{
				await _errorLog.PostErrorMessage(_contentRepository, e1.Message, e1.StackTrace);
				return null;
			}
			finally
			{
				client?.Dispose();
			}
		}
	}
}
