/*
 * Synchronous counterpart of the async service. It opens a new SQLite connection on each call to
 * the LocalSettings database file, resolved through FileAccessService, and stores DateTime values
 * as ticks.
 */
using BRINOFEN.Base;
using PELLATIA.Droid;
using SQLite;
using Xamarin.Forms;

namespace PELLATIA.Droid
{
    public class SQLiteService : ISQLiteService
    {
        public SQLiteConnection GetConnection()
        {
            var fileAccessService = new FileAccessService();
            var settings = new LocalSettings();
            var dbName = settings._dbFileName;
            //SQLite.Net needs an absolute path to start working.
            var sqliteFilename = fileAccessService.GetLocalFilePath(dbName);

            return new SQLiteConnection(sqliteFilename, storeDateTimeAsTicks: true);
        }
    }
}
