/*
 * Hides or shows danmaku items by type through their Ignored flag, and records in a weak table
 * which type filters hid each item. An item reappears only after every filter that hid it is
 * lifted. Because the table is weak, hidden items can still be collected without being removed
 * from it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Torlatro.DmEngine
{
    /// <summary>
    /// 按弹幕类型筛选显示的弹幕
    /// </summary>
    public static class VisualDmEngine
    {
        /// <summary>
        /// 被类型筛选隐藏的弹幕及隐藏它的类型；内容筛选隐藏的弹幕不在其中，显示时不会恢复
        /// </summary>
        private static readonly ConditionalWeakTable<VisualDmItem, HashSet<string>> s_hiddenByMode = new ConditionalWeakTable<VisualDmItem, HashSet<string>>();

        /// <summary>
        /// mode 为 "Top"、"Bottom"、"Normal" 或 "Color"/"Colored"（彩色弹幕），shown 为 false 时隐藏该类弹幕
        /// </summary>
        public static void SetTextModeFilter(IEnumerable<VisualDmItem> items, string mode, bool shown)
        {
            // Both names share one key, so hiding with "Colored" and showing with "Color" cancel
            // out.
            if (mode == "Colored") mode = "Color";
            foreach (var item in items)
            {
                // "Color" matches any colour other than white (0xFFFFFF); the other modes compare
                // the item's Mode name. An item can therefore match both Top and Color.
                if (mode == "Color" ? item.Color != 0xFFFFFF : item.Mode.ToString() == mode)
                {
                    if (s_hiddenByMode.TryGetValue(item, out var modes))
                    {
                        if (shown) modes.Remove(mode); else modes.Add(mode);
                        // For example, a red Top item hidden by Top and then by Color stays hidden
                        // after Top is shown again, because Color is still in its set.
                        if (modes.Count == 0)
                        {
                            s_hiddenByMode.Remove(item);
                            item.Ignored = false;
                        }
                    }
                    else if (!shown && !item.Ignored)
                    {
                        s_hiddenByMode.Add(item, new HashSet<string> { mode });
                        item.Ignored = true;
                    }
                }
            }
        }
    }
}
