using Torlatro.Cache;
using Torlatro.DmEngine;

namespace Zensatec.ClientModel.Cache
{
    /// <summary>
    /// Comments of a third-party page, kept under the page's key.
    /// </summary>
    public class ThirdPartyCommentCacheEntity : CacheEntity
    {
        public DmItem[] Comments;
    }
}
