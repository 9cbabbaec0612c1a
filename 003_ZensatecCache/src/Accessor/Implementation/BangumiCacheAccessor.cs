/*
 * Stores and fetches anime details, per-user watch history, per-user episode play history and
 * anime preferences, each in its own LiteDB collection reached through LiteDb.Default.Run. Every
 * method gets its collection by name and calls EnsureIndex on the field it searches before it
 * reads or writes. Details and preferences are keyed by AnimeId. Both history kinds use a text key
 * made of userId, an underscore and animeId, so user 12 and anime 345 give "12_345". The
 * AddOrUpdate overloads replace whole documents, while AddEpisodePlayHistory edits one episode
 * entry inside a stored document.
 */
using Zensatec.Cache.LiteEntity;
using LiteDB;
using System;
using System.Collections.Generic;

namespace Zensatec.Cache.Accessor.Implementation
{
    public class BangumiCacheAccessor : IBangumiCacheAccessor
    {
        /// <summary>
        /// Returns the first document whose AnimeId matches, or null when none is stored.
        /// </summary>
        public BangumiDetailsLiteEntity FindBangumiDetails(int animeId)
        {
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BangumiDetailsLiteEntity>("bangumis");
                // EnsureIndex only builds the index when it is missing, so repeating it on every
                // call is harmless.
                col.EnsureIndex(x => x.AnimeId);

                return col.FindOne(x => x.AnimeId == animeId);
            });
        }

        public void AddOrUpdate(BangumiDetailsLiteEntity entity)
        {
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BangumiDetailsLiteEntity>("bangumis");
                col.EnsureIndex(x => x.AnimeId);

                // Deleting by AnimeId first removes documents for this anime that carry a
                // different Id, which Upsert alone would leave in place, so one document per
                // AnimeId remains.
                col.DeleteMany(x => x.AnimeId == entity.AnimeId);
                col.Upsert(entity);
            });
        }

        public BangumiHistoryLiteEntity FindBangumiHistory(int userId, int animeId)
        {
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BangumiHistoryLiteEntity>("bangumihistories");
                col.EnsureIndex(x => x.Key);

                // Callers of AddOrUpdate must build Key the same way, or this lookup misses the
                // record.
                var key = $"{userId}_{animeId}";
                return col.FindOne(x => x.Key == key);
            });
        }

        public void AddOrUpdate(BangumiHistoryLiteEntity entity)
        {
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BangumiHistoryLiteEntity>("bangumihistories");
                col.EnsureIndex(x => x.Key);

                col.DeleteMany(x => x.Key == entity.Key);
                col.Upsert(entity);
            });
        }

        public BangumiEpisodeHistoryLiteEntity FindBangumiEpisodeHistory(int userId, int animeId)
        {
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BangumiEpisodeHistoryLiteEntity>("bangumiepisodehistories");
                col.EnsureIndex(x => x.Key);

                var key = $"{userId}_{animeId}";
                return col.FindOne(x => x.Key == key);
            });
        }

        public void AddOrUpdate(BangumiEpisodeHistoryLiteEntity entity)
        {
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BangumiEpisodeHistoryLiteEntity>("bangumiepisodehistories");
                col.EnsureIndex(x => x.Key);

                col.DeleteMany(x => x.Key == entity.Key);
                col.Upsert(entity);
            });
        }

        /// <summary>
        /// Records that the user watched one episode at the given time by loading the
        /// user-and-anime document, then adding the episode or moving its LastWatched.
        /// </summary>
        public void AddEpisodePlayHistory(int userId, int animeId, long episodeId, DateTime time)
        {
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BangumiEpisodeHistoryLiteEntity>("bangumiepisodehistories");
                col.EnsureIndex(x => x.Key);

                var key = $"{userId}_{animeId}";

                var entity = col.FindOne(x => x.Key == key);
                // With no document yet, a new one is built from the arguments, holding only this
                // episode.
                if (entity == null)
                {
                    entity = new BangumiEpisodeHistoryLiteEntity
                    {
                        Key = key,
                        AnimeId = animeId,
                        UserId = userId,
                        Episodes = new List<BangumiEpisodeLiteEntity>(1)
                        {
                            new BangumiEpisodeLiteEntity
                            {
                                EpisodeId = episodeId,
                                LastWatched = time
                            }
                        }
                    };

                    col.Upsert(entity);
                }
                else
                {
                    // A stored document may lack an Episodes list, and creating one here keeps the
                    // Find and Add below from failing on null.
                    if (entity.Episodes == null)
                    {
                        entity.Episodes = new List<BangumiEpisodeLiteEntity>();
                    }

                    // Matching by EpisodeId keeps one entry per episode: replaying episode 30 only
                    // updates its LastWatched, while episode 31 is appended.
                    var historyEntity = entity.Episodes.Find(x => x.EpisodeId == episodeId);
                    if (historyEntity == null)
                    {
                        historyEntity = new BangumiEpisodeLiteEntity
                        {
                            EpisodeId = episodeId,
                            LastWatched = time
                        };

                        entity.Episodes.Add(historyEntity);
                    }
                    else
                    {
                        historyEntity.LastWatched = time;
                    }

                    // Writes back the whole document, episode list included, matched by its Id.
                    col.Update(entity);
                }
            });
        }

        public BangumiPreferenceLiteEntity FindBangumiPreference(int animeId)
        {
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BangumiPreferenceLiteEntity>("bangumipreferences");
                col.EnsureIndex(x => x.AnimeId);

                return col.FindOne(x => x.AnimeId == animeId);
            });
        }

        public void AddOrUpdate(BangumiPreferenceLiteEntity entity)
        {
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<BangumiPreferenceLiteEntity>("bangumipreferences");
                col.EnsureIndex(x => x.AnimeId);

                col.DeleteMany(x => x.AnimeId == entity.AnimeId);
                col.Upsert(entity);
            });
        }

    }
}
