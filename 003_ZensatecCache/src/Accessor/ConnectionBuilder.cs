/*
 * Opens connections to a single database file in the process's current directory, and creates
 * every cache table on the first connection the process asks for. The lock lets only one thread at
 * a time run the first-run check and the table creation, even when several SQLite.Run tasks
 * request connections together. Each caller owns the connection it gets back and must dispose it.
 */
using Zensatec.Cache.Entity;
using System.IO;
using System;
using SQLite;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// 数据库连接构造器
    /// </summary>
    public static class ConnectionBuilder
    {
        /// <summary>
        /// 数据库文件所在路径
        /// </summary>
        internal static readonly string m_file = Path.Combine(Environment.CurrentDirectory, "DandanDb.db");

        /// <summary>
        /// 首次启动
        /// </summary>
        private static bool m_firstRun = true;

        /// <summary>
        /// 线程锁
        /// </summary>
        private static readonly object m_locker = new object();

        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <returns></returns>
        public static SQLiteConnection GetDbConnection()
        {
            SQLiteConnection connection;
            lock (m_locker)
            {
                // In sqlite-net the second argument stores DateTime values as ticks.
                connection = new SQLiteConnection(m_file, true);
                // m_firstRun is only read and cleared inside the lock, so BuildTables runs on one
                // connection per process and later calls skip it.
                if (m_firstRun)
                {
                    BuildTables(connection);
                    m_firstRun = false;
                }
            }
            return connection;
        }

        /// <summary>
        /// 构建数据表
        /// </summary>
        /// <param name="connection"></param>
        private static void BuildTables(SQLiteConnection connection)
        {
            // CreateTable builds each entity's table from its mapping when the table does not
            // exist yet.
            connection.CreateTable<MatchEntity>();
            connection.CreateTable<PlayListEntity>();
            connection.CreateTable<RelatedEntity>();
            connection.CreateTable<SendCommentEntity>();
            connection.CreateTable<RecentPlayEntity>();
            connection.CreateTable<CommentEntity>();
            connection.CreateTable<BangumiEntity>();
        }

    }
}
