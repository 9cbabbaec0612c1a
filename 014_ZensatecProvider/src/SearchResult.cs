using Torlatro.DmEngine;

namespace Zensatec.Provider
{
    /// <summary>
    /// A result with IsCollection set is expanded through GetSubResults of its own Provider.
    /// </summary>
    public class SearchResult
    {
        /// <summary>
        /// URL
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImageUrl { get; set; }
        /// <summary>
        /// 弹幕数
        /// </summary>
        public int CommentCount { get; set; }
        /// <summary>
        /// 细节描述
        /// </summary>
        public string Details { get; set; }
        /// <summary>
        /// 排序用编号
        /// </summary>
        public int SortOrder { get; set; }
        /// <summary>
        /// 是否为多集动画
        /// </summary>
        public bool IsCollection { get; set; }
        /// <summary>
        /// 处理的Provider
        /// </summary>
        public ICommentProvider Provider { get; set; }
        /// <summary>
        /// 自定义数据
        /// </summary>
        public object CustomData { get; set; }
    }
}
