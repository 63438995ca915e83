using System.IO;
using BRINOFEN.Base;

namespace PELLATIA.Droid
{
    /// <summary>
    /// Files live in the app's private files folder. CopyFile copies a file by its absolute path, or
    /// an asset of the app by its relative one.
    /// </summary>
    public class FileAccessService : IFileAccessService
    {
        public string GetLocalFilePath(string name)
        {
            return Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, name);
        }

        public bool CopyFile(string source, string destination)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                using (var input = Path.IsPathRooted(source) ? File.OpenRead(source) : Android.App.Application.Context.Assets.Open(source))
                using (var output = File.Create(destination))
                {
                    input.CopyTo(output);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
