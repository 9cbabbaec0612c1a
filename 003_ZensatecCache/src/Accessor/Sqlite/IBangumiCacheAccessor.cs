using System.Collections.Generic;
using System.Threading.Tasks;
using Zensatec.Cache.Entity;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// Cached anime in the SQLite table "Bangumi", keyed by id.
    /// </summary>
    public interface IBangumiCacheAccessor
    {
        Task AddOrUpdateBangumi(BangumiEntity bangumiEntity);
        Task<BangumiEntity> FindBangumiById(int id);
        Task<bool> RemoveBangumiById(int id);
        Task<List<BangumiEntity>> GetAllBangumi();
    }
}
