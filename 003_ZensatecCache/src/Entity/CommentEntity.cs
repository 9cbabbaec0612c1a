using SQLite;

namespace Zensatec.Cache.Entity
{
    /// <summary>
    /// Maps to the Comment table; SendCommentEntity inherits these columns.
    /// </summary>
    [Table("Comment")]
    public class CommentEntity
    {
        /// <summary>
        /// CID
        /// </summary>
        [NotNull]
        public long CID { get; set; }

        /// <summary>
        /// EID
        /// </summary>
        public long EID { get; set; }

        /// <summary>
        /// 弹幕颜色
        /// </summary>
        public int Color { get; set; }

        /// <summary>
        /// 弹幕模式，1-普通移动弹幕，4-底部固定弹幕，5-顶部固定弹幕
        /// </summary>
        public int Mode { get; set; }

        /// <summary>
        /// pool
        /// </summary>
        public int Pool { get; set; }

        /// <summary>
        /// 弹幕在视频中的显示时间，单位秒
        /// </summary>
        public double Time { get; set; }

        /// <summary>
        /// 弹幕发送时间戳，Unix Timestamp
        /// </summary>
        public double Timestamp { get; set; }

        /// <summary>
        /// 发送者ID，用于弹幕屏蔽、过滤等
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 弹幕文本
        /// </summary>
        public string Message { get; set; }
    }
}
