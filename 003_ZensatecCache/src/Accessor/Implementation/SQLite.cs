/*
 * Runs a caller's query on a SQLite connection from ConnectionBuilder, turning a missing file or
 * any exception into default(T).
 */
using System;
using SQLite;

namespace Zensatec.Cache.Accessor.Implementation
{
    public static class SQLite
    {

        /// <summary>
        /// 此方法在数据库文件不存在时不会创建数据库并返回默认值
        /// 在数据库被其它进程占用时返回默认值
        /// </summary>
        public static T RunAnyway<T>(Func<SQLiteConnection, T> action)
        {
            if (!ConnectionBuilder.IsDbFileExists())
                return default(T);

            try
            {
                // The connection is disposed once action returns, so action must materialise its
                // result (as ToList does) rather than return a deferred query.
                using (var db = ConnectionBuilder.GetDbConnection())
                {
                    return action(db);
                }
            }
            catch
            {
                return default(T);
            }
        }
    }
}
