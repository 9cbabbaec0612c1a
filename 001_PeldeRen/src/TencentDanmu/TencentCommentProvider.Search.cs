/*
 * The Tencent provider offers neither search nor sub-results; both throw NotSupportedException
 * synchronously instead of returning a faulted task.
 */
using Zensatec.Provider;
using System;
using System.Threading.Tasks;

namespace TencentDanmu;

internal partial class TencentCommentProvider
{
    public Task<SearchResult[]> Search(SearchConditions condition)
    {
        throw new NotSupportedException();
    }

    public Task<SearchResult[]> GetSubResults(SearchResult collectionResult)
    {
        throw new NotSupportedException();
    }
}
