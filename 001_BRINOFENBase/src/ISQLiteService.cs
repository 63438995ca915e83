/*
 * Platform hook that supplies the connections BaseRepository and MigrationManager open and
 * dispose.
 */
using SQLite;

namespace BRINOFEN.Base
{
    public interface ISQLiteService
    {
        SQLiteConnection GetConnection();
    }
}
