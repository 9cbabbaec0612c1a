/*
 * Keeps browser favorites, visit history and media playback history in three LiteDB collections,
 * each opened by name inside LiteDb.Default.Run. Adding always inserts a new document with a fresh
 * ObjectId, so repeated calls with the same URL store several entries, and removal by URL deletes
 * all of them. Reads load whole collections and then sort or count in memory.
 */
using Zensatec.Cache.LiteEntity;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zensatec.Cache.Accessor.Implementation
{
    public class BrowserCacheAccessor : IBrowserCacheAccessor
    {
        public List<BrowserFavoriteLiteEntity> GetFavorites()
        {
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BrowserFavoriteLiteEntity>("browserfavorites");
                col.EnsureIndex(x => x.Url);

                // No sorting is applied, so entries come back in the order the collection yields
                // them.
                return col.FindAll().ToList();
            });
        }

        public void AddFavorite(string name, string url, DateTime time)
        {
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BrowserFavoriteLiteEntity>("browserfavorites");
                col.EnsureIndex(x => x.Url);

                var entity = new BrowserFavoriteLiteEntity()
                {
                    Id = ObjectId.NewObjectId(),
                    Name = name,
                    Url = url,
                    Time = time
                };
                col.Insert(entity);
            });
        }

        public void RemoveFavoriteByUrl(string url)
        {
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BrowserFavoriteLiteEntity>("browserfavorites");
                col.EnsureIndex(x => x.Url);
                col.DeleteMany(x => x.Url == url);
            });
        }

        public List<BrowserHistoryLiteEntity> GetHistories(int count)
        {
            return LiteDb.Default.Run(db =>
             {
                 var col = db.GetCollection<BrowserHistoryLiteEntity>("browserhistories");
                 col.EnsureIndex(x => x.Url);

                 // All documents are read, ordered newest first by Time and cut to count. With 50
                 // stored and a count of 20, the 20 latest are returned. A count of 0 gives an
                 // empty list, and a count above the total gives every entry.
                 return col.FindAll().OrderByDescending(x => x.Time).Take(count).ToList();
             });
        }

        public void AddHistory(string name, string url, DateTime time)
        {
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BrowserHistoryLiteEntity>("browserhistories");
                col.EnsureIndex(x => x.Url);

                var entity = new BrowserHistoryLiteEntity()
                {
                    Id = ObjectId.NewObjectId(),
                    Name = name,
                    Url = url,
                    Time = time
                };

                col.Insert(entity);
            });
        }

        public void RemoveHistoryByUrl(string url)
        {
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BrowserHistoryLiteEntity>("browserhistories");
                col.EnsureIndex(x => x.Url);
                col.DeleteMany(x => x.Url == url);
            });
        }

        public void ClearHistories()
        {
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BrowserHistoryLiteEntity>("browserhistories");
                // Removes every history document and leaves favorites and media histories
                // untouched.
                col.DeleteAll();
            });
        }

        /// <summary>
        /// Counts media history entries marked as non-member whose Time falls in the same calendar
        /// month and year as now.
        /// </summary>
        public int GetTrailMediaHistoriesCountThisMonth(DateTime now)
        {
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BrowserMediaHistoryLiteEntity>("browsermediahistories");
                col.EnsureIndex(x => x.Time);
                // Year is compared as well as Month, so the same month of an earlier year is not
                // counted. The filter runs in memory over every document, so the Time index
                // ensured above does not serve it.
                return col.FindAll().Count(x => x.Time.Month == now.Month && x.Time.Year == now.Year && x.IsMember == false);
            });
        }

        /// <summary>
        /// isMember is stored as given and decides whether the entry counts toward the monthly
        /// total above.
        /// </summary>
        public void AddMediaHistory(string name, string title, string url, string type, DateTime time, int userId, bool isMember)
        {
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BrowserMediaHistoryLiteEntity>("browsermediahistories");
                col.EnsureIndex(x => x.Url);

                var entity = new BrowserMediaHistoryLiteEntity()
                {
                    Id = ObjectId.NewObjectId(),
                    Name = name,
                    Title = title,
                    Url = url,
                    Type = type,
                    Time = time,
                    UserId = userId,
                    IsMember = isMember
                };

                col.Insert(entity);
            });
        }
    }
}
