/*
 * Resolves image references either to a remote URL or to a path in the local Images folder, and
 * fills that folder from archives or update folders. The static ImagesLocalPath is set only by the
 * constructor, so an instance must be created before local paths are built. Until then the path is
 * null, and concatenation turns "cat.png" into "/cat.png".
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace BRINOFEN.Base.Services
{
	public class ImageHandler
	{
		public static string ImagesLocalPath;
		const string IMAGES_DIRECTORY = "Images";
		const string IMAGE_DESTINATION_FILE = "resizedCopy.zip";

		public ImageHandler()
		{
			ImagesLocalPath = FileManager.CreateDirectory(IMAGES_DIRECTORY).Result;
		}

		/// <summary>
		/// A reference starting with "http" (which includes "https") and width 300 gets "?w=300"
		/// appended; a width of zero or less leaves the URL unchanged. Any other value, such as
		/// "cat.png", becomes ImagesLocalPath + "/cat.png".
		/// </summary>
		public static string GetImageLocation(string imageLocation, int width = 0)
		{
			if (imageLocation == null)
			{
				return string.Empty;
			}

			string retVal = string.Empty;
			if (imageLocation.StartsWith("http"))
			{
				retVal = width > 0 ? imageLocation + string.Format("?w={0}", width) : imageLocation;
			}
			else
			{
				retVal = ImagesLocalPath + "/" + imageLocation;
			}

			return retVal;

		}

		/// <summary>
		/// Resolved once, when the type is initialized, so the platform implementation must be
		/// registered with DependencyService before ImageHandler is first used.
		/// </summary>
		static IFileAccessService fileAccessService = DependencyService.Get<IFileAccessService>();

		/// <summary>
		/// Runs the copy, extract and delete steps unconditionally and reports true only if all
		/// three succeeded.
		/// </summary>
		public static async Task<bool> ExtractImagesInLocalFolder(string archiveFileName)
		{
			IFileAccessService accessService = DependencyService.Get<IFileAccessService>();
			bool didCopy = accessService.CopyFile(archiveFileName, ImagesLocalPath + "/" + archiveFileName);
			bool extractedFiles = Compression.Extract(IMAGES_DIRECTORY, archiveFileName, IMAGES_DIRECTORY);
			bool didDelete = await FileManager.DeleteFile(IMAGES_DIRECTORY, archiveFileName);

			return didCopy & extractedFiles & didDelete;
		}

		/// <summary>
		/// Returns how many files from the update's "images" subfolder were copied into the Images
		/// folder. Exceptions from the file listing escape, while those inside the try return 0.
		/// </summary>
		public async Task<int> ExtractUpdateImagesInLocalFolder(string updateImagesFolder)
		{
			//We copy images from the design download into the Images folder
			var newImageFiles = await FileManager.GetFileListInSubFolder(updateImagesFolder, "images");
			try
			{
				string localFile = await FileManager.CreateDirectory(updateImagesFolder);
				int imagesCopiedSuccessfully = 0;
				foreach (string fileName in newImageFiles)
				{
					string sourceImageFile = localFile + "/images/" + fileName;
					string destinationImageFile = ImagesLocalPath + "/" + fileName;
					if (fileAccessService.CopyFile(sourceImageFile, destinationImageFile))
					{
						imagesCopiedSuccessfully++;
					}
				}
				return imagesCopiedSuccessfully;
			}
			catch (Exception e1)
			{
				return 0;
			}
		}


		public static async Task<bool> DeleteImage(string fileName)
		{
			bool didDelete = false;
			if (await FileManager.FileExists(IMAGES_DIRECTORY, fileName))
			{
				didDelete = await FileManager.DeleteFile(IMAGES_DIRECTORY, fileName);
				bool exists = await FileManager.FileExists(IMAGES_DIRECTORY, fileName);
			}
			return didDelete;
		}

		/// <summary>
		/// Expects the archive to be in the Images folder already, so unlike
		/// ExtractImagesInLocalFolder there is no copy step.
		/// </summary>
		public static async Task<bool> ExtractExpansionImagesInLocalFolder(string archiveFileName)
		{
			bool extractedFiles = Compression.Extract(IMAGES_DIRECTORY, archiveFileName, IMAGES_DIRECTORY);
			bool didDelete = await FileManager.DeleteFile(IMAGES_DIRECTORY, archiveFileName);

			return extractedFiles & didDelete;
		}
	}
}
