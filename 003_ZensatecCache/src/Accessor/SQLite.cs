/*
 * Every accessor routes its database work through these two helpers. Each helper runs the delegate
 * on a thread-pool task with a new connection from ConnectionBuilder. The connection is disposed
 * as soon as the delegate returns, so a delegate must finish all its reads, for example with
 * ToList, before it returns. Exceptions come back through the returned task.
 */
using SQLite;
using System;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// SQLite数据库访问器
    /// </summary>
    public static class SQLite
    {
        /// <summary>
        /// 运行数据库链接
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public static Task Run(Action<SQLiteConnection> action)
        {
            return Task.Run(() =>
            {
                // The connection opens inside the task, so the first-run table creation also
                // happens off the caller's thread.
                using (var connection = ConnectionBuilder.GetDbConnection())
                {
                    action(connection);
                }
            });
        }

        /// <summary>
        /// 运行数据库链接
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="action"></param>
        /// <returns></returns>
        public static Task<T> Run<T>(Func<SQLiteConnection, T> action)
        {
            return Task.Run<T>(() =>
            {
                using (var connection = ConnectionBuilder.GetDbConnection())
                {
                    return action(connection);
                }
            });
        }
    }
}
