using Zensatec.Cache.Entity;
using SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// 新番缓存访问器
    /// </summary>
    public class BangumiCacheAccessor : IBangumiCacheAccessor
    {
        /// <summary>
        /// 添加或更新新番缓存
        /// </summary>
        /// <param name="bangumiEntity"></param>
        /// <returns></returns>
        public Task AddOrUpdateBangumi(BangumiEntity bangumiEntity) =>
            SQLite.Run(db => db.InsertOrReplace(bangumiEntity));

        /// <summary>
        /// 通过ID查询新番缓存
        /// </summary>
        /// <param name="id">新番id</param>
        /// <returns></returns>
        public Task<BangumiEntity> FindBangumiById(int id) =>
            SQLite.Run<BangumiEntity>(db => db.Find<BangumiEntity>(id));

        /// <summary>
        ///  通过ID移除新番缓存
        /// </summary>
        /// <param name="id">新番ID</param>
        /// <returns></returns>
        public Task<bool> RemoveBangumiById(int id) =>
            SQLite.Run(db => db.Delete<BangumiEntity>(id) > 0);

        /// <summary>
        /// 获取所有的新番缓存
        /// </summary>
        /// <returns></returns>
        public Task<List<BangumiEntity>> GetAllBangumi() =>
            SQLite.Run<List<BangumiEntity>>(db => db.Table<BangumiEntity>().ToList());

    }
}
