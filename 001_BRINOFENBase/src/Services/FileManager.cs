/*
 * Maps each folder name with IFileAccessService.GetLocalFilePath and runs each file operation on
 * the thread pool through Task.Run, so failures surface as faulted tasks when they are awaited.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BRINOFEN.Base.Services
{
	/// <summary>
	/// File operations on folders under the app-local folder; "dir" is a folder name there.
	/// </summary>
	public static class FileManager
	{
		static string LocalPath(string dir) => DependencyService.Get<IFileAccessService>().GetLocalFilePath(dir);

		/// <summary>
		/// Creates the folder if it is missing and overwrites any file with the same name.
		/// </summary>
		public static Task WriteBinaryFile(string dir, string fileName, byte[] data) =>
			Task.Run(() => File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(LocalPath(dir)).FullName, fileName), data));

		public static Task<string> CreateDirectory(string dir) =>
			Task.Run(() => Directory.CreateDirectory(LocalPath(dir)).FullName);

		public static Task<bool> DeleteFile(string dir, string fileName) =>
			Task.Run(() =>
			{
				string path = Path.Combine(LocalPath(dir), fileName);
				// A missing file or folder gives false rather than an exception.
				if (!File.Exists(path))
				{
					return false;
				}
				File.Delete(path);
				return true;
			});

		public static Task<bool> FileExists(string dir, string fileName) =>
			Task.Run(() => File.Exists(Path.Combine(LocalPath(dir), fileName)));

		/// <summary>
		/// Faults with DirectoryNotFoundException if folder/sub is absent. Returns bare names, for
		/// example a.png for folder/sub/a.png.
		/// </summary>
		public static Task<IEnumerable<string>> GetFileListInSubFolder(string folder, string sub) =>
			Task.Run(() => Directory.GetFiles(Path.Combine(LocalPath(folder), sub)).Select(Path.GetFileName));
	}
}
