namespace Zensatec.Entity.Model
{
    public class SearchBangumiResponse : ResponseBase
    {
        public SearchBangumiDetails[] bangumis { get; set; }
    }
    /// <summary>
    /// Inherits every anime field and adds ranking and listing extras.
    /// </summary>
    public class SearchBangumiDetails : SearchAnimeDetails
    {
        /// <summary>
        /// 排名
        /// </summary>
        public int rank { get; set; }
        /// <summary>
        /// 搜索简短关键词
        /// </summary>
        public string searchKeyword { get; set; }
        /// <summary>
        /// 是否放送中
        /// </summary>
        public bool isOnAir { get; set; }
        /// <summary>
        /// 限制级
        /// </summary>
        public bool isRestricted { get; set; }
        /// <summary>
        /// 简介
        /// </summary>
        public string intro { get; set; }
    }
}
