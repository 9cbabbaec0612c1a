/*
 * Contract for summary-video entries, found as arrays by file hash, file name or summary id, and
 * deleted by summary id.
 */
using Zensatec.Cache.LiteEntity;

namespace Zensatec.Cache.Accessor
{
    public interface ISummaryVideoCacheAccessor
    {
        bool Save(SummaryVideoLiteEntity entity);
        SummaryVideoLiteEntity[] FindByFileHash(string fileHash);
        SummaryVideoLiteEntity[] FindByFileName(string fileName);
        SummaryVideoLiteEntity[] FindBySummaryId(int summaryId);
        bool DeleteBySummaryId(int summaryId);
    }
}
