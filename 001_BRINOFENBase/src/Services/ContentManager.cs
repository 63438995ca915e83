using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BRINOFEN.Base.Events;
using BRINOFEN.Base.Models.Enums;
using BRINOFEN.Base.Services.Interfaces;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Services;
using Xamarin.Forms;

namespace BRINOFEN.Base.Services
{
	/// <summary>
	/// Downloads the first-run content packs and issues opened before they were downloaded, and updates downloaded content.
	/// </summary>
	public class ContentManager
	{
		const string DownloadsFolder = "DownloadsSandbox";
		const string DataPackZipName = "dataPack.zip";
		const string DataPackFolder = "DataPack";

		readonly Repository _contentRepository;
		readonly IEventAggregator _eventAggregator;
		readonly IErrorLog _errorLog;

		public ContentManager(Repository contentRepository, IEventAggregator eventAggregator, IAnalytics analytics, IErrorLog errorLog)
			: this(contentRepository, eventAggregator, analytics, null, errorLog)
		{
		}

		public ContentManager(Repository contentRepository, IEventAggregator eventAggregator, IAnalytics analytics, IPageDialogService dialogService, IErrorLog errorLog)
		{
			_contentRepository = contentRepository;
			_eventAggregator = eventAggregator;
			_errorLog = errorLog;
		}

		/// <summary>
		/// Sends the downloaded folders with their time stamps and imports what is newer; with checkForNewContent
		/// new folders come too. False when the server could not be reached or a pack failed.
		/// </summary>
		public async Task<bool> UpdateContent(bool checkForNewContent)
		{
			var folders = _contentRepository.GetFoldersWithTimeStampsByParent();
			foreach (var type in ((string)Application.Current.Resources["SupportedContentTypes"]).Split(','))
			{
				if (!await DownloadAndImport((ContentPublishingType)Enum.Parse(typeof(ContentPublishingType), type), folders, checkForNewContent, true, _ => { }))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Downloads a folder that came as structure only (the request names just that folder, as an update does) and
		/// marks it downloaded. False when the server could not be reached or the pack failed.
		/// </summary>
		public async Task<bool> DownloadFolder(string folderId)
		{
			var folders = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(folderId, "") };
			if (!await DownloadAndImport(await _contentRepository.GetFolderPublishingType(folderId), folders, false, true, _ => { }))
			{
				return false;
			}
			using (var connection = DependencyService.Get<ISQLiteService>().GetConnection())
			{
				connection.Execute("UPDATE Folder SET IsDownloaded = 1 WHERE Id = ?", folderId);
			}
			return true;
		}

		public async Task DownloadInitialDataPack(ContentPublishingType type)
		{
			var progress = _eventAggregator.GetEvent<CurrentDownloadProgressEvent>();
			progress.Publish(0);
			var resources = Application.Current.Resources;
			if (await DownloadAndImport(type, null, (bool)resources["OnInitialRequestGetJustStructure"], (bool)resources["OnInitialRequestGetImages"], progress.Publish))
			{
				var rootNodeId = ((string)resources["RootParentId"]).ToLower();
				if (string.IsNullOrEmpty(_contentRepository.GetRootNodeId()) && _contentRepository.IsFolder(rootNodeId))
				{
					await _contentRepository.SetSettingsKeyAndValue("RootNodeId", rootNodeId);
				}
			}
		}

		// Downloads a data pack, runs its statements and moves its images into the Images folder.
		async Task<bool> DownloadAndImport(ContentPublishingType type, object folders, bool justStructure, bool images, Action<double> progress)
		{
			try
			{
				var result = await new HttpService(_errorLog, _contentRepository).DownloadFilePostMD5Encoded(
					ServiceUrl.Get("CONTENT_URL"), DownloadsFolder, DataPackZipName, type, _contentRepository.GetCurrentDBVersion(),
					justStructure, images, true, folders, false, (bool)Application.Current.Resources["SupportFlatPlan"]);
				var packFolder = await FileManager.CreateDirectory(DataPackFolder);
				Directory.Delete(packFolder, true);
				if (result != "OK" || !Compression.Extract(DownloadsFolder, DataPackZipName, DataPackFolder))
				{
					return false;
				}
				progress(1 / 3.0);
				_contentRepository.StandaloneBulkTransaction(JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(Path.Combine(packFolder, "statements.json"))));
				progress(2 / 3.0);
				await new ImageHandler().ExtractUpdateImagesInLocalFolder(DataPackFolder);
				progress(1);
				return true;
			}
			catch (Exception e)
			{
				await _errorLog.PostErrorMessage(_contentRepository, e.Message, e.StackTrace);
				return false;
			}
		}
	}
}
