using SQLite;

namespace Zensatec.Cache.Entity
{
    /// <summary>
    /// Maps to the Match table; no primary key is declared, so duplicates are allowed.
    /// </summary>
    [Table("Match")]
    public class MatchEntity
    {
        /// <summary>
        /// 文件hash
        /// </summary>
        [MaxLength(32), Collation("NOCASE")]
        public string FileHash { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        [Collation("NOCASE")]
        public string FileName { get; set; }

        /// <summary>
        /// 匹配到的eposide对应eid
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 匹配到的动画标题对应番剧标题
        /// </summary>
        public string ATitle { get; set; }

        /// <summary>
        /// 匹配到的具体集对应集标题
        /// </summary>
        public string ETitle { get; set; }

        /// <summary>
        /// 匹配结果类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 时间偏移
        /// </summary>
        public double Shift { get; set; }
    }
}
