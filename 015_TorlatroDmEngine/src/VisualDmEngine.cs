using System.Collections.Generic;

namespace Torlatro.DmEngine
{
    /// <summary>
    /// 按弹幕类型筛选显示的弹幕
    /// </summary>
    public static class VisualDmEngine
    {
        /// <summary>
        /// mode 为 "Top"、"Bottom"、"Normal" 或 "Color"（彩色弹幕），ignore 为 true 时隐藏该类弹幕
        /// </summary>
        public static void SetTextModeFilter(IEnumerable<VisualDmItem> items, string mode, bool ignore)
        {
            foreach (var item in items)
            {
                if (mode == "Color" ? item.Color != 0xFFFFFF : item.Mode.ToString() == mode)
                {
                    item.Ignored = ignore;
                }
            }
        }
    }
}
