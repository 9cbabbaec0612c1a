/*
 * Keeps per-file playback records in the LiteDB collection "recentplays", one document per file
 * path. A record holds exit time, position, last play time, file hash, preferred subtitle and
 * extra subtitle paths. Every public method first calls Migrate, which on first use copies rows of
 * the older RecentPlayEntity table into that collection, and then runs its work as a lambda
 * through LiteDb.Default. Writes look up the document by FilePath, create it with a fresh ObjectId
 * if absent, change only the fields the method owns and Upsert it, so fields set by other methods
 * survive.
 */
using Zensatec.Cache.Entity;
using Zensatec.Cache.LiteEntity;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor.Implementation
{
    public class RecentPlayAccessor : IRecentPlayAccessor
    {
        /// <summary>
        /// Set at the end of Migrate, so later calls on this instance skip the migration status
        /// lookup.
        /// </summary>
        private bool m_isMigrationFinished = false;

        /// <summary>
        /// Returns up to limit records whose Position lies strictly between 0.01 and 0.99, newest
        /// LastPlay first. For example, positions 0, 0.5 and 0.995 yield only the 0.5 record, and
        /// migrated records, which have Position 0, never appear.
        /// </summary>
        public async Task<List<RecentPlayLiteEntity>> GetRecentPlayUnfinishedList(int limit = 10)
        {
            Migrate();
            return await LiteDb.Default.RunAsync(db =>
            {
                var col = db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId);
                // Indexes Position because the Where clause below filters on it.
                col.EnsureIndex(x => x.Position);
                return col.Query()
                    .Where(x => x.Position > 0.01 && x.Position < 0.99)
                    .OrderByDescending(x => x.LastPlay)
                    .Limit(limit)
                    .ToList();
            });
        }

        public float GetExitTimeOfFile(string filePath)
        {
            Migrate();
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FilePath);
                var res = col.FindOne(x => x.FilePath == filePath);
                // A missing record and a stored exit time of 0 both give 0, so callers cannot tell
                // them apart.
                if (res == null)
                {
                    return 0f;
                }

                return res.ExitTime;
            });
        }

        public float GetPositionOfFile(string filePath)
        {
            Migrate();
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FilePath);
                var res = col.FindOne(x => x.FilePath == filePath);
                if (res == null)
                {
                    return 0f;
                }
                return res.Position;
            });
        }

        public RecentPlayLiteEntity GetRecentPlayOfFile(string filePath)
        {
            Migrate();
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FilePath);
                // Null when no document has this path.
                return col.FindOne(x => x.FilePath == filePath);
            });
        }

        public void AddRecentPlay(string filePath, float exitTime, float position, string fileHash)
        {
            Migrate();
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FilePath);
                var r = col.FindOne(x => x.FilePath == filePath);
                // A new document gets its ObjectId here so Upsert inserts it; a found one is
                // replaced under its existing Id.
                if(r == null)
                {
                    r = new RecentPlayLiteEntity();
                    r.Id = ObjectId.NewObjectId();
                    r.FilePath = filePath;
                }
                // Only these four fields are overwritten, so PreferSubtitle and
                // AdditionalSubtitles already on the document are kept.
                r.ExitTime = exitTime;
                r.Position = position;
                r.LastPlay = DateTime.Now;
                r.FileHash = fileHash;
                col.Upsert(r);
            });
        }

        public string GetPreferSubtitle(string filePath)
        {
            Migrate();
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FilePath);
                var r = col.FindOne(x => x.FilePath == filePath);
                // Null both when no record exists and when no subtitle was stored.
                return r?.PreferSubtitle;
            });
        }

        public void UpdatePreferSubtitle(string filePath, string preferSubtitleName)
        {
            Migrate();
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FilePath);
                var r = col.FindOne(x => x.FilePath == filePath);
                // This can create a record that holds only the path and the subtitle name.
                if (r == null)
                {
                    r = new RecentPlayLiteEntity();
                    r.Id = ObjectId.NewObjectId();
                    r.FilePath = filePath;
                }
                r.PreferSubtitle = preferSubtitleName;
                col.Upsert(r);
            });
        }

        public void AddAdditionalSubtitle(string filePath, string additionalSubtitlePath)
        {
            Migrate();
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FilePath);
                var r = col.FindOne(x => x.FilePath == filePath);
                if (r == null)
                {
                    r = new RecentPlayLiteEntity();
                    r.Id = ObjectId.NewObjectId();
                    r.FilePath = filePath;
                }
                // Stored documents may lack the list, so it is created on first add.
                r.AdditionalSubtitles ??= new List<string>();
                // Skips duplicates, so adding the same path twice leaves one entry.
                if(!r.AdditionalSubtitles.Contains(additionalSubtitlePath))
                {
                    r.AdditionalSubtitles.Add(additionalSubtitlePath);
                }
                col.Upsert(r);
            });
        }

        public void RemoveAdditionalSubtitle(string filePath, string additionalSubtitlePath)
        {
            Migrate();
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FilePath);
                var r = col.FindOne(x => x.FilePath == filePath);
                // Writes only when the record and its list exist and the path was actually
                // removed; a missing record is not created.
                if (r?.AdditionalSubtitles != null && r.AdditionalSubtitles.Remove(additionalSubtitlePath))
                {
                    col.Upsert(r);
                }
            });
        }

        public void RemoveRecentPlay(string filePath)
        {
            Migrate();
            LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FilePath);
                // DeleteMany removes every document with this path, not just the first.
                col.DeleteMany(x => x.FilePath == filePath);
            });
        }

        public async Task ClearRecentPlay()
        {
            Migrate();
            await LiteDb.Default.RunAsync(db =>
            {
                // Empties the collection; m_isMigrationFinished stays true, so this instance does
                // not re-import the old rows.
                db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId).DeleteAll();
            });
        }

        /// <summary>
        /// Returns at once once the flag is set; otherwise it copies the old rows only when the
        /// "RecentPlay" migration is not yet marked finished.
        /// </summary>
        private void Migrate()
        {
            if (m_isMigrationFinished)
            {
                return;
            }
            if (!LiteDb.Default.CheckMigrationStatus("RecentPlay"))
            {
                var recentPlayList = SQLite.RunAnyway(db => db.Table<RecentPlayEntity>().ToList());
                // A null result from RunAnyway is treated like an empty table, and nothing is
                // inserted.
                if (recentPlayList?.Count > 0)
                {
                    LiteDb.Default.Run(db =>
                    {
                        var col = db.GetCollection<RecentPlayLiteEntity>("recentplays", BsonAutoId.ObjectId);
                        col.EnsureIndex(x => x.FilePath);
                        // Each old row becomes a new document with a fresh ObjectId.
                        // DateTime.FromFileTime turns the stored Windows file time into local
                        // LastPlay, and Position is set to 0, which keeps migrated records out of
                        // GetRecentPlayUnfinishedList.
                        col.InsertBulk(recentPlayList.Select(r => new RecentPlayLiteEntity()
                        {
                            Id = ObjectId.NewObjectId(),
                            FilePath = r.FilePath,
                            LastPlay = DateTime.FromFileTime(r.LastPlayTime),
                            ExitTime = r.ExitTime,
                            Position = 0
                        }));
                    });
                }
                // Reached also when there were no rows, so the migration counts as done either
                // way.
                LiteDb.Default.SetMigrationAsFinished("RecentPlay");
            }
            m_isMigrationFinished = true;
        }
    }
}
