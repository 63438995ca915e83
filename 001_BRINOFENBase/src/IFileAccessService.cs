/*
 * Platform hook that maps a name to an app-local path and copies files.
 */
namespace BRINOFEN.Base
{
    public interface IFileAccessService
    {
        string GetLocalFilePath(string name);
        bool CopyFile(string source, string destination);
    }
}
