/*
 * Links a file name to a related URL with a time shift. Both text columns compare ignoring ASCII
 * case.
 */
using SQLite;

namespace Zensatec.Cache.Entity
{
    /// <summary>
    /// No primary key is declared, so the same pair can be stored twice.
    /// </summary>
    [Table("Related")]
    public class RelatedEntity
    {
        /// <summary>
        /// 文件名
        /// </summary>
        [NotNull, Indexed(Order = 1), Collation("NOCASE")]
        public string FileName { get; set; }

        /// <summary>
        /// 关联文件url
        /// </summary>
        [NotNull, Indexed(Order = 2), Collation("NOCASE")]
        public string Url { get; set; }

        /// <summary>
        /// 时间偏移
        /// </summary>
        public double Shift { get; set; }
    }
}
