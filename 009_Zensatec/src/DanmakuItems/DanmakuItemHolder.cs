/*
 * Pairs a visual danmaku item with the playback controller that drives it.
 */
using Torlatro.DmEngine;

using Zensatec.Playback;

namespace DanmakuItems
{
    internal class DanmakuItemHolder
    {
        public VisualDmItem Item { get; set; }

        public IPlaybackController Visual { get; set; }
    }
}
