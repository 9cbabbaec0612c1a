using System.Collections.Generic;
using System.Threading.Tasks;
using Zensatec.Cache.Entity;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// Recent plays and their exit times in the SQLite table "RecentPlay", keyed by file path.
    /// </summary>
    public interface IRecentPlayAccessor
    {
        Task<RecentPlayEntity> GetLastPlayedFile();
        Task<List<RecentPlayEntity>> GetRecentPlayList();
        Task<float> GetExitTimeOfFile(string filePath);
        Task AddRecentPlay(RecentPlayEntity recentPlayEntity);
        Task RemoveRecentPlay(string filePath);
        Task ClearRecentPlay();
    }
}
