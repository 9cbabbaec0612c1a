/*
 * Keeps the play list as one row per file path. Reading returns the paths with no explicit
 * ordering. The list overload uses INSERT OR REPLACE, so adding a path again is not an error. The
 * single-path add and the remove ignore blank paths: they return 0 without touching the database.
 */
using Zensatec.Cache.Entity;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// 播放列表访问器实现
    /// </summary>
    public class PlayListAccessor : IPlayListAccessor
    {
        /// <summary>
        /// 读文播放列表
        /// </summary>
        /// <returns></returns>
        public Task<List<string>> ReadPlayList() =>
            SQLite.Run(db => db.Table<PlayListEntity>()
                .ToArray()
                .Select(e => e.FilePath)
                .ToList());

        /// <summary>
        /// 将文件加入播放列表
        /// </summary>
        /// <param name="filePathList">文件地址列表</param>
        /// <returns></returns>
        public Task<int> AddToPlayList(IEnumerable<string> filePathList) =>
            SQLite.Run(db => db.InsertAll(filePathList.Select(f => new PlayListEntity { FilePath = f }), "OR REPLACE", true));

        /// <summary>
        /// 将文件加入播放列表
        /// </summary>
        /// <param name="filePath">文件地址</param>
        /// <returns></returns>
        public Task<int> AddToPlayList(string filePath)
        {
            // Null, empty or whitespace paths return 0 at once, with no database task started.
            if (String.IsNullOrWhiteSpace(filePath))
                return Task.FromResult(0);

            // Plain Insert has no OR REPLACE, so a path that is already in the table raises a
            // constraint error through the returned task.
            return SQLite.Run(db => db.Insert(new PlayListEntity { FilePath = filePath }));
        }

        /// <summary>
        /// 从播放列表中移除文件
        /// </summary>
        /// <param name="filePath">文件地址</param>
        /// <returns></returns>
        public Task<int> RemoveFromPlayList(string filePath)
        {
            if (String.IsNullOrWhiteSpace(filePath))
                return Task.FromResult(0);

            // Deletes by primary key, which means FilePath is the key. Returns the number of rows
            // removed, and 0 when the path was not in the list.
            return SQLite.Run(db => db.Delete<PlayListEntity>(filePath));
        }

        /// <summary>
        /// 清空播放列表
        /// </summary>
        /// <returns></returns>
        public Task ClearPlayList()
        {
            // Removes every entry in the play list.
            return SQLite.Run(db => db.DeleteAll<PlayListEntity>());
        }
    }
}
