/*
 * Exposes two settable cache managers, each typed by the entity it stores.
 */
using Torlatro.Cache;
using Zensatec.ClientModel.Cache;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// The stores of downloaded comments.
    /// </summary>
    public interface ICacheEntityManager
    {
        /// <summary>
        /// Entries hold the service's comments as a list.
        /// </summary>
        ICacheManager<CommentCacheEntity> CommentCacheManager { get; set; }

        /// <summary>
        /// Entries hold a third-party page's comments as an array.
        /// </summary>
        ICacheManager<ThirdPartyCommentCacheEntity> ThirdPartyCommentCacheManager { get; set; }
    }
}
