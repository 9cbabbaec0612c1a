/*
 * Caches the match between a local video file and its danmaku source, which can be found by file
 * name or by file hash. AddOrUpdate deletes any row that shares either key before it inserts, so
 * each hash or name points to at most one entry.
 */
using Zensatec.Cache.Entity;
using SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// 弹幕匹配缓存访问器
    /// </summary>
    public class MatchCacheAccessor : IMatchCacheAccessor
    {
        /// <summary>
        /// 通过文件名查找缓存的匹配信息
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task<MatchEntity> FindMatchByName(string fileName) =>
            SQLite.Run(db => db.Table<MatchEntity>().Where(m => m.FileName == fileName).FirstOrDefault());


        /// <summary>
        /// 通过文件哈希查找缓存的匹配信息
        /// </summary>
        /// <param name="fileHash"></param>
        /// <returns></returns>
        public Task<MatchEntity> FindMatchByHash(string fileHash) =>
            SQLite.Run(db => db.Find<MatchEntity>(m => m.FileHash == fileHash));


        /// <summary>
        /// 添加或更新匹配信息
        /// </summary>
        /// <param name="entity">匹配信息实体</param>
        /// <returns></returns>
        public Task<int> AddOrUpdate(MatchEntity entity) =>
            SQLite.Run(db =>
            {
                // Matching on either key means a renamed file with the same hash, or a new file
                // that reuses an old name, replaces the old entry instead of leaving two rows the
                // two lookups would disagree on.
                db.Execute("Delete From Match Where FileHash=? Or FileName=?", entity.FileHash, entity.FileName);
                db.Insert(entity);
                // Always reports 1, whatever Insert itself returns.
                return 1;
            });


        /// <summary>
        /// 清空所有匹配缓存
        /// </summary>
        /// <returns></returns>
        public Task ClearAllMatch() =>
            SQLite.Run(connection => connection.DeleteAll<MatchEntity>());

    }
}
