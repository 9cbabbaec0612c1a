using System.Collections.Generic;
using System.Threading.Tasks;
using Zensatec.Cache.Entity;

namespace Zensatec.Cache.Accessor
{
    /// <summary>
    /// Unsent comments in the SQLite table "SendComment"; AddSendComment returns the CID that
    /// removes one.
    /// </summary>
    public interface ISendCommentCacheAccessor
    {
        Task<long> AddSendComment(SendCommentEntity entity);
        Task<List<SendCommentEntity>> GetAllSendCommentCache();
        Task RemoveSendCommentCache(long tempCId);
        Task RemoveSendCommentCache(string fileName);
        Task<bool> HasAnyCache();
    }
}
