using SQLite;

namespace Zensatec.Cache.Entity
{
    /// <summary>
    /// 发送的弹幕
    /// </summary>
    [Table("SendComment")]
    public class SendCommentEntity : CommentEntity
    {
        /// <summary>
        /// 弹幕文件名
        /// </summary>
        [NotNull, Collation("NOCASE")]
        public string FileName { get; set; }
    }
}
