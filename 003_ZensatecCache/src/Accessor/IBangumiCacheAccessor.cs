/*
 * Contract for caching BangumiDetails, BangumiHistory, BangumiEpisodeHistory and BangumiPreference
 * entities. Details and preferences are looked up by anime id alone. Both history kinds are looked
 * up by user id and anime id together.
 */
using System;
using Zensatec.Cache.LiteEntity;

namespace Zensatec.Cache.Accessor.Implementation
{
    public interface IBangumiCacheAccessor
    {
        BangumiDetailsLiteEntity FindBangumiDetails(int animeId);
        void AddOrUpdate(BangumiDetailsLiteEntity entity);
        BangumiHistoryLiteEntity FindBangumiHistory(int userId, int animeId);
        void AddOrUpdate(BangumiHistoryLiteEntity entity);
        BangumiEpisodeHistoryLiteEntity FindBangumiEpisodeHistory(int userId, int animeId);
        void AddOrUpdate(BangumiEpisodeHistoryLiteEntity entity);
        void AddEpisodePlayHistory(int userId, int animeId, long episodeId, DateTime time);
        BangumiPreferenceLiteEntity FindBangumiPreference(int animeId);
        void AddOrUpdate(BangumiPreferenceLiteEntity entity);
    }
}
