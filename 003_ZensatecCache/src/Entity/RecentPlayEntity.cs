using System;
using SQLite;

namespace Zensatec.Cache.Entity
{
    /// <summary>
    /// 最近播放记录
    /// </summary>
    [Table("RecentPlay")]
    public class RecentPlayEntity
    {
        /// <summary>
        /// 视频路径
        /// </summary>
        [NotNull, PrimaryKey, Collation("NOCASE")]
        public string FilePath { get; set; }

        /// <summary>
        /// 批次
        /// </summary>
        [NotNull]
        public long LastPlayTime { get; set; }

        /// <summary>
        /// 退出时播放时间
        /// </summary>
        public float ExitTime { get; set; }

        /// <summary>
        /// 批次时间
        /// </summary>
        [Ignore]
        public DateTime LastPlayDateTime { get; set; }
    }
}
