/*
 * Keeps the signed-in user's local UserContent records in step with a server. The constructor
 * subscribes SyncUserData to UserContentChangedForceUpdateToServerEvent, so any publisher of that
 * event, such as a form save, starts a sync. A sync runs upload first, then download, and both go
 * through one HttpService. The _isSyncing flag makes a trigger that arrives while a sync is
 * awaiting the server return at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Models.Content.Learning;
using BRINOFEN.Base.Models.User;
using BRINOFEN.Base.Services.Interfaces;
using Newtonsoft.Json;
using Prism.Events;

namespace BRINOFEN.Base.Services.UserData
{
	/// <summary>
	/// Keeps the current user's UserContent in step with the server.
	/// </summary>
	public class BaseUserDataManager
	{
		readonly Repository _contentRepository;
		readonly IEventAggregator _eventAggregator;
		readonly IErrorLog _errorLog;
		bool _isSyncing;

		public BaseUserDataManager(Repository contentRepository, IEventAggregator eventAggregator, IErrorLog errorLog)
		{
			_contentRepository = contentRepository;
			_eventAggregator = eventAggregator;
			_errorLog = errorLog;
			// Publishers only start the sync and do not await it; errors are logged inside
			// SyncUserData.
			_eventAggregator.GetEvent<UserContentChangedForceUpdateToServerEvent>().Subscribe(() => SyncUserData());
		}

		/// <summary>
		/// Sends new and deleted records (the server gives new ones their ids), then, when the server holds anything
		/// newer than the local time stamp, takes it over and moves the time stamp to now.
		/// </summary>
		public async Task SyncUserData()
		{
			var user = _contentRepository.GetCurrentUser();
			// _isSyncing is set just below and cleared only in finally, so overlapping triggers
			// collapse into one run.
			if (_isSyncing || user == null || !user.IsAuthorized)
			{
				return;
			}
			_isSyncing = true;
			try
			{
				var http = new HttpService(_errorLog, _contentRepository);
				var changed = (await _contentRepository.GetAllUnsyncedNewUserContentRecords(user.Id)).Concat(_contentRepository.GetDeletedUserContent(user.Id)).ToList();
				if (changed.Count > 0)
				{
					var payload = JsonConvert.SerializeObject(new { UserId = user.Id, UserContent = changed });
					// Any reply other than "OK" ends the sync with the records still stored, so
					// the next sync sends them again.
					if (await http.SendUserDataModelToServer(ServiceUrl.Get("USER_DATA_SEND_URL"), user.LoginType, payload) != "OK")
					{
						return;
					}
					_contentRepository.DeleteAllUserContent(changed);
				}

				// With no stored stamp, DateTime.MinValue formats as "0001-01-01 00:00:00", so the
				// first sync compares against the earliest possible time.
				var timeStamp = _contentRepository.GetUserContentTimeStampForUserId(user.Id) ?? DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss");
				if (await http.GetUserDataState(ServiceUrl.Get("USER_DATA_STATE_URL"), user.Id, timeStamp) != "true")
				{
					return;
				}
				var request = JsonConvert.SerializeObject(new UserInfoRequestModel { UserId = user.Id, TimeStamp = DateTime.Parse(timeStamp) });
				var response = await http.GetUserDataModelFromServer(ServiceUrl.Get("USER_DATA_GET_URL"), request);
				// The time stamp is left as it was, so the next sync asks for the same changes
				// again.
				if (response.StartsWith("Error: "))
				{
					return;
				}
				// Server records flagged Deleted are removed locally; all others are saved.
				foreach (var record in JsonConvert.DeserializeObject<List<UserContent>>(response))
				{
					if (record.Deleted)
					{
						_contentRepository.DeleteContentForContentId(record);
					}
					else
					{
						_contentRepository.SaveUserContent(record);
					}
				}
				// The stamp moves only after every record was applied; an exception above skips
				// it.
				_contentRepository.UpdateUserContentTimeStamp(user.Id);
			}
			catch (Exception ex)
			{
				// The exception goes to the error log instead of reaching the event publisher.
				await _errorLog.PostErrorMessage(_contentRepository, ex.Message, ex.StackTrace);
			}
			finally
			{
				_isSyncing = false;
			}
		}
	}
}
