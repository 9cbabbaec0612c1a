/*
 * Stores comment entries in the LiteDB collection "sendcomments", adding each with a random CID
 * and removing them by CID or by file name. Every public method first calls Migrate, which copies
 * rows from the SQLite SendCommentEntity table into that collection once and records the migration
 * as finished. The async methods contain no await, so their work runs synchronously before the
 * task is returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Zensatec.Cache.Entity;
using Zensatec.Cache.LiteEntity;
using LiteDB;

namespace Zensatec.Cache.Accessor.Implementation
{
    public class SendCommentCacheAccessor : ISendCommentCacheAccessor
    {
        /// <summary>
        /// Caches the finished state per instance so later calls skip the migration status query.
        /// </summary>
        private bool m_isMigrationFinished;

        private readonly Random m_random = new Random();

        private void Migrate()
        {
            if (m_isMigrationFinished)
                return;
            // When the migration is already recorded, only the local flag is set, so rows are
            // never copied twice.
            if (LiteDb.Default.CheckMigrationStatus(MigrationNames.SendComment))
            {
                m_isMigrationFinished = true;
                return;
            }

            //从SQLite读取旧数据
            var sendCommentList = SQLite.RunAnyway(db => db.Table<SendCommentEntity>().ToList());
            // RunAnyway yields null when the SQLite file is missing or the read throws, and the
            // null-conditional comparison is then false. A null result and an empty table both
            // skip the copy, but the migration is still marked finished below.
            if (sendCommentList?.Count > 0)
            {
                LiteDb.Default.Run(db =>
                {
                    // Each old row gets a fresh ObjectId but keeps its CID, so
                    // RemoveSendCommentCache(long) still finds migrated entries.
                    db.GetCollection<SendCommentLiteEntity>("sendcomments")
                        .InsertBulk(sendCommentList.Select(x => new SendCommentLiteEntity
                        {
                            Id = ObjectId.NewObjectId(),
                            CID = x.CID,
                            FileName = x.FileName,
                            Time = x.Time,
                            Mode = x.Mode,
                            Color = x.Color,
                            Pool = x.Pool,
                            Timestamp = x.Timestamp,
                            UserID = x.UserID,
                            Message = x.Message,
                            EID = x.EID
                        }));
                });
            }

            LiteDb.Default.SetMigrationAsFinished(MigrationNames.SendComment);
            m_isMigrationFinished = true;
        }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public async Task<long> AddSendComment(SendCommentLiteEntity entity)
        {
            Migrate();

            return LiteDb.Default.Run(db =>
            {
                // The caller's entity is changed in place; any Id or CID it held is overwritten.
                entity.Id = ObjectId.NewObjectId();
                // Random.Next excludes the upper bound, so a CID falls in 1000000 to 9999998.
                // Removal uses DeleteMany on CID, so it removes every entry holding the same
                // value.
                entity.CID = m_random.Next(1000000, 9999999);
                db.GetCollection<SendCommentLiteEntity>("sendcomments")
                    .Insert(entity);
                return entity.CID;
            });
        }

        public async Task<List<SendCommentLiteEntity>> GetAllSendCommentCache()
        {
            Migrate();

            return LiteDb.Default.Run(db =>
                db.GetCollection<SendCommentLiteEntity>("sendcomments")
                    .FindAll()
                    .ToList());
        }

        public async Task RemoveSendCommentCache(long cid)
        {
            Migrate();

            LiteDb.Default.Run(db =>
                db.GetCollection<SendCommentLiteEntity>("sendcomments")
                    .DeleteMany(x => x.CID == cid));
        }

        public async Task RemoveSendCommentCache(string fileName)
        {
            Migrate();
            // A null, empty or whitespace file name deletes the whole collection.
            if (string.IsNullOrWhiteSpace(fileName))
                LiteDb.Default.Run(db => db.GetCollection<SendCommentLiteEntity>("sendcomments").DeleteAll());
            else
                LiteDb.Default.Run(db =>
                    db.GetCollection<SendCommentLiteEntity>("sendcomments")
                        .DeleteMany(x => x.FileName == fileName));
        }

        public async Task<bool> HasAnyCache()
        {
            Migrate();

            // Exists with an always-true predicate reports whether the collection holds at least
            // one document.
            return LiteDb.Default.Run(db => db.GetCollection<SendCommentLiteEntity>("sendcomments").Exists(x => true));
        }
    }
}
