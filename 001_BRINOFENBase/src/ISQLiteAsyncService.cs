/*
 * Platform hook that supplies the async connection BaseRepositoryAsync uses.
 */
using SQLite;

namespace BRINOFEN.Base
{
    public interface ISQLiteAsyncService
    {
        SQLiteAsyncConnection GetConnectionAsync();
    }
}
