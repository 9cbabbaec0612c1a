/*
 * Queues danmaku the user has sent. Each entry gets a random seven-digit CID, which callers use to
 * remove it again. Removing by file name treats a blank name as a request to clear the whole
 * queue.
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
    /// 发送弹幕缓存访问器
    /// </summary>
    public class SendCommentCacheAccessor : ISendCommentCacheAccessor
    {
        /// <summary>
        /// 增加要发送的弹幕
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public Task<long> AddSendComment(SendCommentEntity entity) =>
            SQLite.Run(db =>
            {
                //创建一个7位随机数
                entity.CID = m_random.Next(1000000, 9999999);
                // Next's upper bound is exclusive, so CID falls between 1000000 and 9999998.
                db.Insert(entity);
                // Returns the generated id, which the caller can later pass to
                // RemoveSendCommentCache(long).
                return entity.CID;
            });

        /// <summary>
        /// 获取所有发送弹幕
        /// </summary>
        /// <returns></returns>
        public Task<List<SendCommentEntity>> GetAllSendCommentCache() =>
            SQLite.Run(db => db.Table<SendCommentEntity>().ToList());

        /// <summary>
        /// 移除发送弹幕缓存
        /// </summary>
        /// <param name="tempCId"></param>
        /// <returns></returns>
        public Task RemoveSendCommentCache(long tempCId) =>
            SQLite.Run(db => db.Execute("Delete From SendComment Where CID=?", tempCId));

        /// <summary>
        /// 移除对应视频发射的弹幕缓存
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Task RemoveSendCommentCache(string fileName) =>
            SQLite.Run(db =>
            {
                // A null, empty or whitespace name clears every queued comment instead of matching
                // nothing.
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    db.DeleteAll<SendCommentEntity>();
                    return;
                }
                // Deletes only the comments queued for that file name.
                db.Execute("Delete From SendComment Where FileName=?", fileName);
            });

        /// <summary>
        /// 查询是否存在任何发射缓存
        /// </summary>
        /// <returns></returns>
        public Task<bool> HasAnyCache() =>
            SQLite.Run(db => db.Table<SendCommentEntity>().Count() > 0);


        /// <summary>
        /// A single static generator serves all instances, so quick successive calls draw from one
        /// sequence instead of from separately seeded generators.
        /// </summary>
        private static readonly Random m_random = new Random();
    }
}
