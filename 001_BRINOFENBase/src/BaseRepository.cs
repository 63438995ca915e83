/*
 * Gives each public method its own connection: Run gets a connection from the ISQLiteService
 * registered with DependencyService, applies the single sqlite-net call and disposes the
 * connection before returning. No state is kept between calls, so two calls never share a
 * transaction.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;

namespace BRINOFEN.Base
{
    /// <summary>
    /// Synchronous sqlite-net access; each call opens and closes its own connection.
    /// </summary>
    public class BaseRepository
    {
        static T Run<T>(Func<SQLiteConnection, T> action)
        {
            using var connection = DependencyService.Get<ISQLiteService>().GetConnection();
            return action(connection);
        }

        public List<T> GetQuery<T>(string sql, params object[] args) where T : new() => Run(c => c.Query<T>(sql, args));

        public bool ExecuteScalarCommand(string sql)
        {
            try
            {
                Run(c => c.Execute(sql));
                return true;
            }
            catch (SQLiteException)
            {
                // Only a SQLiteException is turned into false; any other exception still reaches
                // the caller.
                return false;
            }
        }

        public int WriteValue(object value) => Run(c => c.InsertOrReplace(value));

        public int InsertValue(object value) => Run(c => c.Insert(value));

        public int UpdateValue(object value) => Run(c => c.Update(value));

        public int DeleteValue(object value) => Run(c => c.Delete(value));
    }
}
