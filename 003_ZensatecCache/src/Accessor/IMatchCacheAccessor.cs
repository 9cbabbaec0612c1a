/*
 * Contract for cached match results, found by file name, file hash or file path; writing and
 * clearing are asynchronous.
 */
using System.Threading.Tasks;
using Zensatec.Cache.LiteEntity;

namespace Zensatec.Cache.Accessor.Implementation
{
    public interface IMatchCacheAccessor
    {
        MatchLiteEntity FindMatchByName(string fileName);
        MatchLiteEntity FindMatchByHash(string fileHash);
        MatchLiteEntity FindMatchByPath(string filePath);
        Task<bool> AddOrUpdate(MatchLiteEntity entity);
        Task ClearAllMatch();
    }
}
