/*
 * Stores related links for each file name in the LiteDB collection "relateds", one document per
 * FileName, each link being a URL with a float Shift, plus an IsEdited flag. Every public method
 * first runs Migrate, which on first use groups rows of the older RelatedEntity table into such
 * documents. Migrated documents and every AddRelated or RemoveRelated call set IsEdited to true.
 * OverwriteRelated replaces the whole list and sets IsEdited to false. All lookups and deletes
 * match on FileName and run through LiteDb.Default.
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
    public class RelatedCacheAccessor : IRelatedCacheAccessor
    {
        /// <summary>
        /// Once true, Migrate on this instance returns at once without checking the stored status.
        /// </summary>
        private bool m_isMigrationFinished = false;

        private void Migrate()
        {
            if (m_isMigrationFinished)
            {
                return;
            }
            if (!LiteDb.Default.CheckMigrationStatus("Related"))
            {
                // Groups old rows by FileName into one document each. For example, two rows for
                // a.mkv and one for b.mkv become two documents, the first holding two Url/Shift
                // pairs. A null result from RunAnyway becomes an empty array.
                var relatedList = SQLite.RunAnyway(db => db.Table<RelatedEntity>().ToList())?
                    .GroupBy(x => x.FileName)
                    .Select(g => new RelatedLiteEntity()
                    {
                        Id = ObjectId.NewObjectId(),
                        FileName = g.Key,
                        IsEdited = true,
                        Related = g.Select(re => new FileRelatedLiteEntity()
                        {
                            Url = re.Url,
                            Shift = re.Shift
                        }).ToList()
                    }).ToArray() ?? Array.Empty<RelatedLiteEntity>();

                if (relatedList.Length > 0)
                {
                    LiteDb.Default.Run(db =>
                    {
                        var col = db.GetCollection<RelatedLiteEntity>("relateds", BsonAutoId.ObjectId);
                        col.EnsureIndex(x => x.FileName);
                        col.InsertBulk(relatedList);
                    });
                }

                // Reached also when the old table was empty or unreadable, so the migration counts
                // as done either way.
                LiteDb.Default.SetMigrationAsFinished("Related");
            }
            m_isMigrationFinished = true;
        }

        public async Task<RelatedLiteEntity> FindRelatedByFileName(string fileName)
        {
            Migrate();
            return await LiteDb.Default.RunAsync(db =>
            {
                var col = db.GetCollection<RelatedLiteEntity>("relateds", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FileName);
                // Null when no document has this file name.
                return col.FindOne(x => x.FileName == fileName);
            });
        }

        public async Task RemoveRelated(string fileName, string url)
        {
            Migrate();
            await LiteDb.Default.RunAsync(db =>
            {
                var col = db.GetCollection<RelatedLiteEntity>("relateds", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FileName);
                var entity = col.FindOne(x => x.FileName == fileName);
                // A missing file name is ignored and nothing is created.
                if(entity != null)
                {
                    // A document saved with a null list has no links to remove.
                    entity.Related?.RemoveAll(x => x.Url == url);
                    // Set and written even when no link matched url.
                    entity.IsEdited = true;
                    // Update rather than Upsert, since the document was just found.
                    col.Update(entity);
                }
            });
        }

        public async Task AddRelated(string fileName, string url, float shift)
        {
            Migrate();
            await LiteDb.Default.RunAsync(db =>
            {
                var col = db.GetCollection<RelatedLiteEntity>("relateds", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FileName);
                var entity = col.FindOne(x => x.FileName == fileName);
                if (entity == null)
                {
                    entity = new RelatedLiteEntity();
                    entity.Id = ObjectId.NewObjectId();
                    entity.FileName = fileName;
                }
                // A manual add flags the document as edited, also when OverwriteRelated wrote it.
                entity.IsEdited = true;
                entity.Related ??= new List<FileRelatedLiteEntity>();
                // An existing URL only gets its Shift replaced. For example, [u1:0.5] with
                // AddRelated(u1, 2) becomes [u1:2], and AddRelated(u2, 1) then gives [u1:2, u2:1].
                if (entity.Related.All(x => x.Url != url))
                {
                    entity.Related.Add(new FileRelatedLiteEntity() { Url = url, Shift = shift });
                }
                else
                {
                    entity.Related.First(x => x.Url == url).Shift = shift;
                }
                col.Upsert(entity);
            });
        }

        public async Task OverwriteRelated(string fileName, List<FileRelatedLiteEntity> related)
        {
            Migrate();
            await LiteDb.Default.RunAsync(db =>
            {
                var col = db.GetCollection<RelatedLiteEntity>("relateds", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FileName);
                var entity = col.FindOne(x => x.FileName == fileName);
                if (entity == null)
                {
                    entity = new RelatedLiteEntity();
                    entity.Id = ObjectId.NewObjectId();
                    entity.FileName = fileName;
                }

                entity.IsEdited = false;
                // The caller's list replaces the stored one entirely; a null list is stored as
                // null, which AddRelated and RemoveRelated both tolerate.
                entity.Related = related;
                col.Upsert(entity);
            });
        }

        public async Task ClearAllRelated()
        {
            Migrate();
            await LiteDb.Default.RunAsync(db =>
            {
                var col = db.GetCollection<RelatedLiteEntity>("relateds", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FileName);
                // Removes every document, while the migration stays marked finished for this
                // instance.
                col.DeleteAll();
            });
        }

        public async Task RemoveAllRelatedByFileName(string fileName)
        {
            Migrate();
            await LiteDb.Default.RunAsync(db =>
            {
                var col = db.GetCollection<RelatedLiteEntity>("relateds", BsonAutoId.ObjectId);
                col.EnsureIndex(x => x.FileName);
                // DeleteMany drops all documents with this name, including any duplicates.
                col.DeleteMany(x => x.FileName == fileName);
            });
        }
    }
}
