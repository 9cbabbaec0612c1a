/*
 * Asynchronous contract for cached send-comment entries. AddSendComment returns a long id that the
 * long overload of RemoveSendCommentCache accepts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zensatec.Cache.LiteEntity;

namespace Zensatec.Cache.Accessor.Implementation
{
    public interface ISendCommentCacheAccessor
    {
        Task<long> AddSendComment(SendCommentLiteEntity entity);
        Task<List<SendCommentLiteEntity>> GetAllSendCommentCache();
        Task RemoveSendCommentCache(long tempCId);
        Task<bool> HasAnyCache();
        Task RemoveSendCommentCache(string fileName);
    }
}
