using System.Collections.Generic;
using System.Threading.Tasks;
using Zensatec.Cache.Entity;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// Related comment sources in the SQLite table "Related", one row per file name and URL.
    /// </summary>
    public interface IRelatedCacheAccessor
    {
        Task<List<RelatedEntity>> FindRelatedByFileName(string fileName);
        Task RemoveRelated(RelatedEntity relatedEntity);
        Task<int> AddRelated(params RelatedEntity[] entity);
        Task ClearAllRelated();
        Task RemoveAllRelatedByFileName(string fileName);
    }
}
