/*
 * Caches related-video links for each file. A row is identified by the pair of file name and URL,
 * not by one key. Adding deletes any row with the same pair first, so adding it again refreshes
 * the entry instead of duplicating it. Removal works either on one pair or on every row of a file
 * name.
 */
using Zensatec.Cache.Entity;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// 相关视频缓存访问器
    /// </summary>
    public class RelatedCacheAccessor : IRelatedCacheAccessor
    {
        /// <summary>
        /// 获取文件所属的相关视频
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task<List<RelatedEntity>> FindRelatedByFileName(string fileName) =>
            SQLite.Run(db => db.Table<RelatedEntity>().Where(r => r.FileName == fileName).ToList());

        /// <summary>
        /// 移除相关视频
        /// </summary>
        /// <param name="relatedEntity"></param>
        /// <returns></returns>
        public Task RemoveRelated(RelatedEntity relatedEntity) =>
            SQLite.Run(db =>
            {
                // Removes only the row whose file name and URL both match. Other links of the same
                // file stay.
                db.Execute("Delete From Related Where FileName=? And Url=?", relatedEntity.FileName, relatedEntity.Url);
            });

        /// <summary>
        /// 添加相关视频
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public Task<int> AddRelated(params RelatedEntity[] entity) =>
            SQLite.Run(db =>
            {
                // Runs one delete per entity. If the array holds the same pair twice, both copies
                // are still inserted afterwards, which gives two rows.
                foreach (var e in entity)
                {
                    db.Execute("Delete From Related Where FileName=? And Url=?", e.FileName, e.Url);
                }
                // The inserts run in one transaction and the call returns their count. An empty
                // array deletes nothing and returns 0.
                return db.InsertAll(entity, true);
            });

        /// <summary>
        /// 清空所有相关视频缓存
        /// </summary>
        /// <returns></returns>
        public Task ClearAllRelated() =>
            SQLite.Run(db => db.DeleteAll<RelatedEntity>());

        /// <summary>
        /// 移除文件名对应的相关视频缓存
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task RemoveAllRelatedByFileName(string fileName) =>
            SQLite.Run(db => db.Execute("Delete From Related Where FileName=?", fileName));
    }
}
