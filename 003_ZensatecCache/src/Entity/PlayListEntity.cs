using SQLite;

namespace Zensatec.Cache.Entity
{
    /// <summary>
    /// 播放列表
    /// </summary>
    [Table("PlayList")]
    public class PlayListEntity
    {
        /// <summary>
        /// 视频路径
        /// </summary>
        [NotNull, Collation("NOCASE"), PrimaryKey]
        public string FilePath { get; set; }
    }
}
