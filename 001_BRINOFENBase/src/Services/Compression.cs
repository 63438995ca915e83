using System;
using System.IO;
using System.IO.Compression;
using Xamarin.Forms;

namespace BRINOFEN.Base.Services
{
	public static class Compression
	{
		/// <summary>
		/// Unzips dir/archiveFileName into destDir (both under the app-local folder), overwriting
		/// existing files. Returns false if the archive cannot be read or written out.
		/// </summary>
		public static bool Extract(string dir, string archiveFileName, string destDir)
		{
			var fileAccess = DependencyService.Get<IFileAccessService>();
			string destination = fileAccess.GetLocalFilePath(destDir);
			try
			{
				using (ZipArchive archive = ZipFile.OpenRead(Path.Combine(fileAccess.GetLocalFilePath(dir), archiveFileName)))
				{
					foreach (ZipArchiveEntry entry in archive.Entries)
					{
						string target = Path.Combine(destination, entry.FullName);
						Directory.CreateDirectory(Path.GetDirectoryName(target));
						if (entry.Name.Length > 0)
						{
							entry.ExtractToFile(target, true);
						}
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
