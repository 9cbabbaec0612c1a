using System.Security.Cryptography;

namespace Torlatro.DmEngine
{
    /// <summary>
    /// Shared layout state for text engines; LineCount is counted during the initial pass and
    /// MaxLineCount caps how many lines are shown.
    /// </summary>
    public abstract class TextEngine : DmEngine
    {
        /// <summary>
        /// 当前行数（初始计算时用于统计弹幕行数）
        /// </summary>
        public int LineCount { get; set; }
        /// <summary>
        /// 最大显示的行数
        /// </summary>
        public int MaxLineCount { get; set; }
        /// <summary>
        /// 字体族
        /// </summary>
        public string FontFamily { get; set; }
        /// <summary>
        /// 字体大小
        /// </summary>
        public double FontSize { get; set; }
    }
}
