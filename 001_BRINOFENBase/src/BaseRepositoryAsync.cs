/*
 * Passes queries, commands and deletes to the SQLiteAsyncConnection returned by
 * ISQLiteAsyncService, which is looked up through DependencyService on every use of Connection.
 * Only ExecuteScalarCommand catches anything, turning a SQLiteException into false. The other
 * methods return the connection's task unchanged, so their faults surface where that task is
 * awaited.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Forms;

namespace BRINOFEN.Base
{
    /// <summary>
    /// Asynchronous sqlite-net access through the shared async connection.
    /// </summary>
    public class BaseRepositoryAsync
    {
        static SQLiteAsyncConnection Connection => DependencyService.Get<ISQLiteAsyncService>().GetConnectionAsync();

        public Task<List<T>> GetQueryAsync<T>(string sql) where T : new() => Connection.QueryAsync<T>(sql);

        public async Task<bool> ExecuteScalarCommand(string sql)
        {
            try
            {
                await Connection.ExecuteAsync(sql);
                return true;
            }
            catch (SQLiteException)
            {
                return false;
            }
        }

        public Task<int> DeleteValueAsync(object value) => Connection.DeleteAsync(value);
    }
}
