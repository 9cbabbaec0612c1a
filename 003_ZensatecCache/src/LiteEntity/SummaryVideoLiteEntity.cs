/*
 * Shape of a video summary document in the LiteDB collection named by CollectionName: a summary
 * text with ordered topics, each holding time points.
 */
using System;
using LiteDB;

namespace Zensatec.Cache.LiteEntity
{
    public class SummaryVideoLiteEntity
    {
        public const string CollectionName = "summaries";

        #region 数据库字段
        public ObjectId Id { get; set; }

        public DateTime CreateTime { get; set; }

        public string FileHash { get; set; }

        public string FileName { get; set; }

        public int SummaryId { get; set; }

        public string Summary { get; set; }

        /// <summary>
        /// Topics and their Parts are nested arrays embedded in this document rather than separate
        /// collections. Either may be null.
        /// </summary>
        public SummaryVideoTopicLiteEntity[] Topics { get; set; }
        #endregion
    }

    public class SummaryVideoTopicLiteEntity
    {
        #region 数据库字段
        /// <summary>
        /// 主题顺序
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// 主题标题
        /// </summary>
        public string Title { get; set; }
                
        /// <summary>
        /// 主题下的具体时间点详情
        /// </summary>
        public SummaryVideoTopicPartLiteEntity[] Parts { get; set; }
        #endregion
    }

    /// <summary>
    /// Start is kept as text and is not parsed here.
    /// </summary>
    public class SummaryVideoTopicPartLiteEntity
    {
        #region 数据库字段
        /// <summary>
        /// 时间点开始时间
        /// </summary>
        public string Start { get; set; }

        /// <summary>
        /// 该时间点的详情描述
        /// </summary>
        public string Content { get; set; }
        #endregion
    }
}
