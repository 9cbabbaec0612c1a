/*
 * Contract for browser favorites, page history and media-play history. Favorites and page history
 * are added with a name, URL and time and removed by URL. The monthly Trail media count takes the
 * current time from the caller.
 */
using System;
using System.Collections.Generic;
using Zensatec.Cache.LiteEntity;

namespace Zensatec.Cache.Accessor
{
    public interface IBrowserCacheAccessor
    {
        List<BrowserFavoriteLiteEntity> GetFavorites();
        void AddFavorite(string name, string url, DateTime time);
        void RemoveFavoriteByUrl(string url);
        List<BrowserHistoryLiteEntity> GetHistories(int count);
        void AddHistory(string name, string url, DateTime time);
        void RemoveHistoryByUrl(string url);
        void ClearHistories();
        int GetTrailMediaHistoriesCountThisMonth(DateTime now);
        void AddMediaHistory(string name, string title, string url, string type,
            DateTime time, int userId, bool isMember);
    }
}
