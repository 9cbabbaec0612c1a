using Zensatec.Cache.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor
{

    /// <summary>
    /// 弹幕缓存访问器
    /// </summary>
    public interface ICommentCacheAccessor
    {
        /// <summary>
        /// 通过eid查询弹幕
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        Task<List<CommentEntity>> FindCommentsOfEid(long eid);

        /// <summary>
        /// 添加弹幕
        /// </summary>
        /// <param name="eid"></param>
        /// <param name="entities"></param>
        /// <returns></returns>
        Task<int> AddComments(long eid, List<CommentEntity> entities);

        /// <summary>
        /// 清空弹幕
        /// </summary>
        /// <returns></returns>
        Task ClearComments();
    }
}
