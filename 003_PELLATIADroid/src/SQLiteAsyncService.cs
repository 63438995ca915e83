/*
 * Opens a new async SQLite connection on each call to the database file named in LocalSettings.
 * FileAccessService resolves that name to a local path, and DateTime values are stored as ticks.
 */
using BRINOFEN.Base;
using PELLATIA.Droid;
using SQLite;

namespace PELLATIA.Droid
{
    public class SQLiteAsyncService : ISQLiteAsyncService
    {
        public SQLiteAsyncConnection GetConnectionAsync()
        {
            var fileAccessService = new FileAccessService();
            var settings = new LocalSettings();
            var dbName = settings._dbFileName;

            //SQLite.Net needs an absolute path to start working.
            var sqliteFilename = fileAccessService.GetLocalFilePath(dbName);

            return new SQLiteAsyncConnection(sqliteFilename, storeDateTimeAsTicks: true);
        }
    }
}
