/*
 * Persists summary-video entities in the LiteDB collection "summaries" and queries them by file
 * hash, file name or summary id. Each method calls EnsureIndex for the field it filters on, so the
 * index exists whichever method touches the collection first.
 */
using System.Linq;
using Zensatec.Cache.LiteEntity;
using LiteDB;

namespace Zensatec.Cache.Accessor.Implementation
{
    public class SummaryVideoCacheAccessor : ISummaryVideoCacheAccessor
    {
        public bool Save(SummaryVideoLiteEntity entity)
        {
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<SummaryVideoLiteEntity>("summaries");

                // Save ensures all three lookup indexes because a saved record may later be read
                // through any of them. EnsureIndex does nothing when the index already exists.
                col.EnsureIndex(x => x.SummaryId);
                col.EnsureIndex(x => x.FileHash);
                col.EnsureIndex(x => x.FileName);

                // Upsert inserts or replaces by the entity's id; LiteDB reports true only when a
                // new document was inserted.
                return col.Upsert(entity);
            });
        }

        public SummaryVideoLiteEntity[] FindByFileHash(string fileHash)
        {
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<SummaryVideoLiteEntity>("summaries");
                col.EnsureIndex(x => x.FileHash);

                return col.Find(x => x.FileHash == fileHash).ToArray();
            });
        }

        public SummaryVideoLiteEntity[] FindByFileName(string fileName)
        {
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<SummaryVideoLiteEntity>("summaries");
                col.EnsureIndex(x => x.FileName);

                return col.Find(x => x.FileName == fileName).ToArray();
            });
        }

        public SummaryVideoLiteEntity[] FindBySummaryId(int summaryId)
        {
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<SummaryVideoLiteEntity>("summaries");
                col.EnsureIndex(x => x.SummaryId);

                return col.Find(x => x.SummaryId == summaryId).ToArray();
            });
        }

        public bool DeleteBySummaryId(int summaryId)
        {
            return LiteDb.Default.Run(db =>
            {
                var col = db.GetCollection<SummaryVideoLiteEntity>("summaries");
                col.EnsureIndex(x => x.SummaryId);

                // DeleteMany returns the number removed, so false means no entry had this summary
                // id.
                return col.DeleteMany(x => x.SummaryId == summaryId) > 0;
            });
        }
    }
}
