/*
 * Response holding an array of BangumiIntro summaries plus the shared ResponseBase fields.
 */
namespace Zensatec.Entity.Model
{
    public class BangumiListResponse : ResponseBase
    {
        /// <summary>
        /// 番剧列表
        /// </summary>
        public BangumiIntro[] bangumiList { get; set; }
    }
}
