/*
 * Stores and reads cached danmaku comments by episode id through the SQLite.Run helpers, so each
 * call runs on a worker task with its own connection. Saving comments for an episode replaces that
 * episode's whole set instead of merging with it.
 */
using Zensatec.Cache.Entity;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// 弹幕缓存访问器
    /// </summary>
    public class CommentCacheAccessor : ICommentCacheAccessor
    {
        /// <summary>
        /// 通过eid查询弹幕
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        public Task<List<CommentEntity>> FindCommentsOfEid(long eid) =>
            SQLite.Run<List<CommentEntity>>(db => db.Table<CommentEntity>().Where(c => c.EID == eid).ToList());

        /// <summary>
        /// 添加弹幕
        /// </summary>
        /// <param name="eid"></param>
        /// <param name="entities"></param>
        /// <returns></returns>
        public Task<int> AddComments(long eid, List<CommentEntity> entities) =>
            SQLite.Run<int>(connection =>
            {
                // Deletes the episode's old rows first, so a fresh download leaves no stale or
                // duplicate comments beside the new ones.
                connection.Execute("Delete From Comment Where EID=?", eid);
                // Stamps every entity with the given eid, so FindCommentsOfEid can find these rows
                // again.
                entities.ForEach(e => e.EID = eid);
                // The true flag wraps the inserts in one transaction, and the call returns the
                // number of rows inserted.
                return connection.InsertAll(entities, true);
            });

        /// <summary>
        /// 清空弹幕
        /// </summary>
        /// <returns></returns>
        public Task ClearComments() =>
            SQLite.Run(connection => connection.DeleteAll<CommentEntity>());


    }
}
