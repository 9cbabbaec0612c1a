/*
 * Places system-tip comments at the left edge of a player canvas split into 16 equal rows, using
 * rows 9 to 15. RenderBatch sorts the items by time and gives each a LineNumber. RenderItem then
 * sizes and positions the item's SystemTips element from that number, and CreateAnimation slides
 * it in from the left. RenderItem and ReleaseItem skip items whose element is not a SystemTips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Zensatec.Configuration;
using Zensatec.Playback;
using Zensatec.Player.Controls;
using Zensatec.Rendering;
using Torlatro.DmEngine;
using Playback;

namespace DanmakuRendering
{
    internal class CommentRenderer : ICommentRenderer
    {
        public void RenderBatch(VisualDmItem[] items, float fontSize, double containerHeight, FontFamily fontFamily, double maxWidth, double currentTime, System.Drawing.RectangleF skipout, int laneCount)
        {
            List<VisualDmItem> rr = items.ToList();
            rr.Sort((v1, v2) => (int)(v1.Time - v2.Time));
            // Every lane is cleared first so old assignments cannot block lanes; an item that
            // finds no free lane keeps -1.
            rr.ForEach(v => v.LineNumber = -1);
            int firstLane = 9;
            foreach (var item in rr)
            {
                int lane = firstLane;
                while (lane < 16)
                {
                    // A lane stays taken for 8 time units after an item enters it. An
                    // empty-message item also blocks the lane below, since RenderItem gives it two
                    // rows. Example: an empty item at time 0 in lane 9 makes an item at time 3
                    // skip lanes 9 and 10 and take 11.
                    if (!rr.Any(v => v.LineNumber == lane && item.Time < v.Time + 8f)
                        && !rr.Any(v => v.LineNumber == lane - 1 && item.Time < v.Time + 8f && v.Message == ""))
                    {
                        item.LineNumber = lane;
                        break;
                    }
                    lane++;
                }
            }
        }

        public void RenderItem(VisualDmItem item, double containerWidth, double containerHeight, double createTime, System.Drawing.RectangleF skipout)
        {
            var tips = item.UIElement as SystemTips;
            if (tips == null) return;
            if (item.Message == "")
            {
                tips.Height = containerHeight / 16 * 2;
            }
            else
            {
                tips.Height = 6 + containerHeight / 16;
            }
            tips.MaxWidth = containerWidth * 0.5;
            Panel.SetZIndex(tips, 1000);
            // With a container height of 800, lane 9 gives a top of 450.
            Canvas.SetTop(tips, containerHeight * item.LineNumber / 16);
            Canvas.SetLeft(tips, 0);
        }

        public IPlaybackController CreateAnimation(VisualDmItem item, double currentTime, double containerHeight, float duration)
        {
            var tips = item.UIElement as SystemTips;
            // Starts one full width off the left edge, so the tip slides into view over 500 ms.
            var clock = new DoubleAnimation(0 - tips.ActualWidth, 0, new Duration(TimeSpan.FromMilliseconds(500))).CreateClock();
            tips.ApplyAnimationClock(Canvas.LeftProperty, clock);
            return new PlaybackController(clock);
        }

        public float ComputeOffset(VisualDmItem item, float fontSize)
        {
            // The same 8 as the lane window in RenderBatch.
            return 8;
        }

        public void ReleaseItem(VisualDmItem item)
        {
            var tips = item.UIElement as SystemTips;
            if (tips != null)
            {
                tips.SetRelated(item);
            }
        }

        public UIElement CreateTextElement(FontFamily fontFamily, CommentEffect effect, double pFontSize, bool isMyComment)
        {
            return new SystemTips();
        }

        public void ApplyTextStyle(UIElement o, FontFamily fontFamily, CommentEffect effect, double pFontSize, bool isMyComment)
        {
        }
    }
}
