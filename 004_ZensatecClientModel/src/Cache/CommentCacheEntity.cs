using System.Collections.Generic;
using Torlatro.Cache;
using Torlatro.DmEngine;

namespace Zensatec.ClientModel.Cache
{
    /// <summary>
    /// The service's comments of one episode, kept under the match's key.
    /// </summary>
    public class CommentCacheEntity : CacheEntity
    {
        public List<DmItem> Comments;
    }
}
