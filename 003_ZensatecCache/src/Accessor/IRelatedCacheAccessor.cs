/*
 * Asynchronous contract for related entries kept per file name, each added with a URL and a float
 * shift. Entries are removed singly by URL, all at once, or replaced through OverwriteRelated.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zensatec.Cache.LiteEntity;

namespace Zensatec.Cache.Accessor.Implementation
{
    public interface IRelatedCacheAccessor
    {
        Task<RelatedLiteEntity> FindRelatedByFileName(string fileName);
        Task ClearAllRelated();
        Task RemoveAllRelatedByFileName(string fileName);
        Task AddRelated(string fileName, string url, float shift);
        Task OverwriteRelated(string fileName, List<FileRelatedLiteEntity> related);
        Task RemoveRelated(string fileName, string url);
    }
}
