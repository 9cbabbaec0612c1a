/*
 * Keeps a record for each file of when it was last played and where playback stopped. Times are
 * stored as Windows file-time ticks in LastPlayTime. AddRecentPlay fills that field from
 * LastPlayDateTime before saving, and the read methods rebuild LastPlayDateTime from it, so the
 * two fields agree only on entities that have passed through these methods.
 */
using Zensatec.Cache.Entity;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// 最近播放访问器实现
    /// </summary>
    public class RecentPlayAccessor : IRecentPlayAccessor
    {
        /// <summary>
        /// 获取最近播放
        /// </summary>
        /// <returns></returns>
        public Task<RecentPlayEntity> GetLastPlayedFile() =>
            SQLite.Run(db =>
            {
                // Sorting by the stored long picks the newest play, because a larger file time is
                // a later moment.
                var lastEntity = db.Table<RecentPlayEntity>().OrderByDescending(r => r.LastPlayTime)
                    .FirstOrDefault();

                if (lastEntity != null)
                {
                    // FromFileTime gives local time, which undoes the ToFileTime conversion done
                    // in AddRecentPlay.
                    lastEntity.LastPlayDateTime = System.DateTime.FromFileTime(lastEntity.LastPlayTime);
                }

                return lastEntity;
            });

        /// <summary>
        /// 获取播放列表
        /// </summary>
        /// <returns> </returns>
        public Task<List<RecentPlayEntity>> GetRecentPlayList() =>
            SQLite.Run(db =>
            {
                var list = db.Table<RecentPlayEntity>().ToList();
                // Every record is converted, and the list comes back in table order, not sorted by
                // play time.
                list.ForEach(r => r.LastPlayDateTime = System.DateTime.FromFileTime(r.LastPlayTime));
                return list;
            });

        /// <summary>
        /// 获取对应文件的退出位置
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Task<float> GetExitTimeOfFile(string filePath) =>
            SQLite.Run(db =>
            {
                // Find looks the record up by primary key, the file path. A file with no record
                // gives 0.
                var recentPlayEntity = db.Find<RecentPlayEntity>(filePath);
                if (recentPlayEntity != null)
                {
                    return recentPlayEntity.ExitTime;
                }
                return 0f;
            });

        /// <summary>
        /// 增加播放记录
        /// </summary>
        /// <param name="recentPlayEntity"></param>
        /// <returns></returns>
        public Task AddRecentPlay(RecentPlayEntity recentPlayEntity)
        {
            // This runs on the caller's thread before the task starts and changes the passed
            // entity. A DateTime earlier than 1601, such as default(DateTime), makes ToFileTime
            // throw synchronously.
            recentPlayEntity.LastPlayTime = recentPlayEntity.LastPlayDateTime.ToFileTime();
            return SQLite.Run(db =>
            {
                try
                {
                    // InsertOrReplace overwrites the row for the same file. Any database error is
                    // swallowed, so the task still completes successfully.
                    db.InsertOrReplace(recentPlayEntity);
                }
                catch
                {
                }
            });
        }


        /// <summary>
        /// 移除最近播放记录
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Task RemoveRecentPlay(string filePath) =>
            SQLite.Run(db => db.Delete<RecentPlayEntity>(filePath));


        /// <summary>
        /// Deletes every recent-play record.
        /// </summary>
        public Task ClearRecentPlay() =>
            SQLite.Run(db => db.DeleteAll<RecentPlayEntity>());
    }
}
