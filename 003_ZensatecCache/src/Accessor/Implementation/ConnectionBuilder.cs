/*
 * Opens connections to the SQLite file and creates the tables when the first connection in the
 * process is opened.
 */
using System;
using System.IO;
using SQLite;
using Zensatec.Cache.Entity;

namespace Zensatec.Cache.Accessor.Implementation
{
    public static class ConnectionBuilder
    {
        /// <summary>
        /// Read and cleared only under m_locker, so table creation runs once even with several
        /// threads.
        /// </summary>
        private static bool m_firstRun = true;
        private static readonly object m_locker = new object();
        /// <summary>
        /// The file the SQLite accessors write, so the migrations read their rows.
        /// </summary>
        private static readonly string m_file = Accessor.ConnectionBuilder.m_file;
        
        /// <summary>
        /// 创建一个与数据库的连接
        /// </summary>
        /// <returns>返回创建的连接</returns>
        public static SQLiteConnection GetDbConnection()
        {
            lock (m_locker)
            {
                // The second argument is sqlite-net's storeDateTimeAsTicks flag. The caller owns
                // the returned connection and must dispose it.
                var conn = new SQLiteConnection(m_file, true);
                if (m_firstRun)
                {
                    BuildTables(conn);
                    // Cleared only after BuildTables succeeds, so if it throws, the next call
                    // tries again.
                    m_firstRun = false;
                }
                return conn;
            }
        }

        /// <summary>
        /// 检测用户数据库文件是否存在
        /// </summary>
        /// <returns></returns>
        public static bool IsDbFileExists()
        {
            // Opening a connection creates the file, so this shows whether the file already
            // existed only when called before GetDbConnection.
            return File.Exists(m_file);
        }

        /// <summary>
        /// 创建数据库表
        /// </summary>
        /// <param name="connection"></param>
        private static void BuildTables(SQLiteConnection connection)
        {
            connection.CreateTable<MatchEntity>();
            connection.CreateTable<PlayListEntity>();
            connection.CreateTable<RelatedEntity>();
            connection.CreateTable<SendCommentEntity>();
            connection.CreateTable<RecentPlayEntity>();
        }
    }
}
