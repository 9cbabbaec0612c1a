/*
 * Lays out top-fixed danmaku, starting by ordering the items by Time.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torlatro.DmEngine
{
    /// <summary>
    /// 顶部固定弹幕引擎
    /// </summary>
    public class TopTextEngine : TextEngine
    {
        public override void Arrange(IEnumerable<VisualDmItem> danmakuItems)
        {
            #region 将弹幕按时间排序
            // OrderBy is stable, so items with equal Time keep their input order.
            var danmakuList = danmakuItems.OrderBy(
                (x) => (x.Time)
            ).ToArray();
            #endregion
        }
    }
}
