/*
 * Scrolls comments right to left across the area. RenderBatch passes the batch to a
 * CollisionEngine set up with duration e, the row count and the configured arrange mode.
 * RenderItem sizes each DmText and parks it at the right edge on its row. CreateAnimation then
 * moves Canvas.Left from e to minus the text's width over g seconds, returning the clock in a
 * PlaybackController.
 */
using Zensatec.Player;
using Zensatec.Player.Controls;
using Torlatro.DmEngine;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;
using System.Windows.Media.Animation;
using DanmakuLayout;
using DanmakuLayout.Collision;
using Zensatec.Playback;
using Playback;
using Zensatec.Configuration;
using FontFamily = System.Windows.Media.FontFamily;

namespace DanmakuScrollRendering
{
    class ScrollDanmakuBehavior : DanmakuRendererBase
    {
        public override float ComputeOffset(VisualDmItem d, float e)
        {
            // The value e is passed through unchanged as the offset.
            return e;
        }

        public override void RenderBatch(VisualDmItem[] d, float e, double f, FontFamily g, double h, double l, RectangleF o, int s)
        {
            // Row count is height over f * LineSpacing + 1, truncated; a zero result falls back to
            // the cap s.
            int t = (int)(o.Height / (f * g.LineSpacing + 1));
            if (t == 0)
            {
                t = s;
            }

            var q = new CollisionEngine();
            q.Duration = e;
            q.FontSize = f;
            q.WindowWidth = h;
            q.LineCount = t;

            q.MaxLineCount = s; // 限制一屏幕内的弹幕数
            // ArrangeMode is cast because Mode takes a plain integer.
            q.Mode = (int) GlobalConfig.CommentAppearance.Config.ArrangeMode;

            q.Arrange(d);
        }

        public override void RenderItem(VisualDmItem d, double e, double f, double g, RectangleF h)
        {
            var t = d.UIElement as DmText;
            if (t == null)
            {
                return;
            }

            t.Height = 1 + GlobalConfig.CommentAppearance.Config.FontSize * t.FontFamily.LineSpacing;
            // Size 25 is the standard comment size and keeps the row height.
            t.FontSize = t.Height * d.Size / 25d;

            // Left at h.Width places the text just past the right edge until the animation clock
            // takes over Canvas.Left.
            Canvas.SetLeft(t, h.Width);
            Canvas.SetTop(t, h.Y + t.Height * d.LineNumber);
        }

        public override IPlaybackController CreateAnimation(VisualDmItem d, double e, double f, float g)
        {
            var t = d.UIElement as DmText;
            // A non-DmText element throws, because the end position needs the text's ActualWidth.
            if (t == null) throw new ArgumentNullException("d.UIElement");

            DoubleAnimation t2;

            // The move ends at minus the width so the whole text leaves on the left; for example,
            // a 200-wide text starting at e = 1280 travels 1480 units in g seconds.
            t2 = new DoubleAnimation(e, 0 - t.ActualWidth, new Duration(TimeSpan.FromSeconds(g)));

            if (!GlobalConfig.CommentAppearance.Config.UseDefaultFrameRate)
            {
                // When the default frame rate is turned off, the animation requests 144 frames per
                // second.
                Timeline.SetDesiredFrameRate(t2, 144);
            }

            // The timeline is frozen before CreateClock and cannot be modified after this.
            t2.Freeze();

            var f2 = t2.CreateClock();
            t.ApplyAnimationClock(Canvas.LeftProperty, f2);
            return new PlaybackController(f2);
        }
    }
}
