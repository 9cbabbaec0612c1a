using System.Threading.Tasks;
using Zensatec.Cache.Entity;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// Match results in the SQLite table "Match", found by file name or hash.
    /// </summary>
    public interface IMatchCacheAccessor
    {
        Task<MatchEntity> FindMatchByName(string fileName);
        Task<MatchEntity> FindMatchByHash(string fileHash);
        Task<int> AddOrUpdate(MatchEntity entity);
        Task ClearAllMatch();
    }
}
