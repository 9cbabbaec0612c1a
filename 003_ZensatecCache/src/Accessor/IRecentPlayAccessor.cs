/*
 * Contract for per-file playback memory keyed by file path: float exit time and position, the file
 * hash, a preferred subtitle name and extra subtitle paths added and removed one at a time. The
 * unfinished-list query and ClearRecentPlay are asynchronous, while the per-file calls are
 * synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zensatec.Cache.LiteEntity;

namespace Zensatec.Cache.Accessor.Implementation
{
    public interface IRecentPlayAccessor
    {
        Task<List<RecentPlayLiteEntity>> GetRecentPlayUnfinishedList(int limit = 10);
        float GetExitTimeOfFile(string filePath);
        float GetPositionOfFile(string filePath);
        RecentPlayLiteEntity GetRecentPlayOfFile(string filePath);
        void RemoveRecentPlay(string filePath);
        Task ClearRecentPlay();
        void AddRecentPlay(string filePath, float exitTime, float position, string fileHash);
        string GetPreferSubtitle(string filePath);
        void UpdatePreferSubtitle(string filePath, string preferSubtitleName);
        void AddAdditionalSubtitle(string filePath, string additionalSubtitlePath);
        void RemoveAdditionalSubtitle(string filePath, string additionalSubtitlePath);
    }
}
