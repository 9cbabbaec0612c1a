using LiteDB;

namespace Zensatec.Cache.LiteEntity
{
    /// <summary>
    /// LiteDB document for a comment the user sent, stored in the collection named below; it
    /// mirrors the SQLite SendCommentEntity fields.
    /// </summary>
    public class SendCommentLiteEntity
    {
        /// <summary>
        /// Collection name used by accessors; renaming it leaves existing documents in the old
        /// collection.
        /// </summary>
        public const string CollectionName = "sendcomments";

        #region 数据库字段
        /// <summary>
        /// LiteDB maps the property named Id as the document key, so it must keep this name.
        /// </summary>
        public ObjectId Id { get; set; }

        /// <summary>
        /// CID
        /// </summary>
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

        /// <summary>
        /// 弹幕对应的文件名
        /// </summary>
        public string FileName { get; set; }
        #endregion
    }
}
