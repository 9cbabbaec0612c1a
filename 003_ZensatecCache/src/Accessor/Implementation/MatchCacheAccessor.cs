/*
 * Stores match records in the LiteDB "matches" collection and finds them by file name, file hash
 * or file path. Before touching the collection, every public method runs Migrate. On its first run
 * for an instance, Migrate copies any rows from the SQLite MatchEntity table into the collection,
 * unless the "Match" migration is already recorded as finished. AddOrUpdate keeps a single record
 * per hash and per path by deleting any record that shares either one before inserting.
 */
using Zensatec.Cache.Entity;
using Zensatec.Cache.LiteEntity;
using LiteDB;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor.Implementation
{
	public class MatchCacheAccessor : IMatchCacheAccessor
    {
        /// <summary>
        /// Set after the first Migrate completes, so later calls on this instance skip the
        /// migration-status lookup. It is per instance, so a new accessor checks the status again.
        /// </summary>
        private bool m_isMigrationFinished;

        public MatchLiteEntity FindMatchByName(string fileName)
        {
            // Blank input returns null at once, without migrating or opening the database.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            this.Migrate();

            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<MatchLiteEntity>("matches");
                // EnsureIndex creates the index only if it is missing, so the FindOne below can
                // use it on every call.
                collection.EnsureIndex(x => x.FileName);
                return collection.FindOne(x => x.FileName == fileName);
            });
        }

        public MatchLiteEntity FindMatchByHash(string fileHash)
        {
            if (string.IsNullOrWhiteSpace(fileHash))
            {
                return null;
            }

            this.Migrate();

            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<MatchLiteEntity>("matches");
                collection.EnsureIndex(x => x.FileHash);
                return collection.FindOne(x => x.FileHash == fileHash);
            });
        }

        public MatchLiteEntity FindMatchByPath(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return null;
            }

            this.Migrate();

            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<MatchLiteEntity>("matches");
                collection.EnsureIndex(x => x.FilePath);
                return collection.FindOne(x => x.FilePath == filePath);
            });
        }

        public async Task<bool> AddOrUpdate(MatchLiteEntity entity)
        {
            this.Migrate();

            return await LiteDb.Default.RunAsync<bool>(db =>
            {
                var collection = db.GetCollection<MatchLiteEntity>("matches");
                collection.EnsureIndex(x => x.FileHash);
                collection.EnsureIndex(x => x.FilePath);
                // Both deletes run so the new entity becomes the only record with its hash and the
                // only one with its path. For example, with A(hash h1, path p1) and B(hash h2,
                // path p2) stored, adding (h1, p2) removes both and leaves one record.
                collection.DeleteMany(x => x.FileHash == entity.FileHash);
                collection.DeleteMany(x => x.FilePath == entity.FilePath);
                // A fresh ObjectId makes Upsert insert a new document instead of updating an old
                // one, so the call reports an insertion.
                entity.Id = ObjectId.NewObjectId();
                return collection.Upsert(entity);
            });
        }

        public async Task ClearAllMatch()
        {
            this.Migrate();

            await LiteDb.Default.RunAsync(db =>
            {
                var collection = db.GetCollection<MatchLiteEntity>("matches");
                collection.DeleteAll();
            });
        }

        private void Migrate()
        {
            if (m_isMigrationFinished)
            {
                return;
            }

            if (!LiteDb.Default.CheckMigrationStatus("Match"))
            {
                // Reads every row of the SQLite table in one pass; a null or empty result skips
                // the copy but still marks the migration finished.
                var matchEntities = SQLite.RunAnyway(db => db.Table<MatchEntity>().ToList());
                if (matchEntities?.Count > 0)
                {
                    LiteDb.Default.Run(db =>
                    {
                        var collection = db.GetCollection<MatchLiteEntity>("matches");
                        collection.EnsureIndex(x => x.FileHash);
                        collection.EnsureIndex(x => x.FileName);
                        collection.EnsureIndex(x => x.FilePath);
                        // Migrated records get a null FilePath, so FindMatchByPath cannot find
                        // them until AddOrUpdate writes one with a path.
                        collection.InsertBulk(matchEntities.Select(m => new MatchLiteEntity
                        {
                            Id = ObjectId.NewObjectId(),
                            FileHash = m.FileHash,
                            FileName = m.FileName,
                            FilePath = null,
                            EpisodeId = m.EID,
                            AnimeTitle = m.ATitle,
                            EpisodeTitle = m.ETitle,
                            Type = m.Type,
                            Shift = m.Shift,
                        }));
                    });
                }

                // Recorded even when nothing was copied, so the SQLite table is read only once per
                // database.
                LiteDb.Default.SetMigrationAsFinished("Match");
            }

            m_isMigrationFinished = true;
        }
    }
}
