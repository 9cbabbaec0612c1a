/*
 * Shows comments fixed in place for five seconds. RenderBatch hands the batch to a LaneEngine's
 * Arrange, together with the number of rows that fit and the window width. RenderItem sizes each
 * DmText, hides it and centres it horizontally on the row given by its LineNumber. CreateAnimation
 * drives the text's Visibility with a keyframe clock, wrapped in a PlaybackController.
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
using DanmakuLayout.Lanes;
using Zensatec.Playback;
using Playback;
using Zensatec.Configuration;
using FontFamily = System.Windows.Media.FontFamily;


namespace DanmakuFixedRendering
{
    class FixedDanmakuBehavior : DanmakuRendererBase
    {
        public override void RenderBatch(VisualDmItem[] d, float e, double f, FontFamily g, double h, double l, RectangleF o, int s)
        {
            // Rows that fit are the height over one row of f * LineSpacing plus one, truncated;
            // for example 540 / (25 * 1.2 + 1) = 540 / 31 ≈ 17.4 gives 17.
            int t = (int)(o.Height / (f * g.LineSpacing + 1));
            // An area shorter than one row gives 0, so the cap s is used instead of zero rows.
            if (t == 0)
            {
                t = s;
            }

            var q = new LaneEngine();
            // Five seconds matches the keyframes in CreateAnimation and the value ComputeOffset
            // returns, so change all three together.
            q.Duration = 5;
            q.FontSize = f;
            q.WindowWidth = h;
            q.LineCount = t;

            // MaxLineCount takes the same per-screen cap s that the zero-row fallback uses.
            q.MaxLineCount = s; // 限制一屏幕内的弹幕数

            q.Arrange(d);
        }

        public override void RenderItem(VisualDmItem d, double e, double f, double g, RectangleF h)
        {
            var t = d.UIElement as DmText;
            if (t == null)
            {
                return;
            }

            // Row height comes from the configured font size rather than the item's own size, so
            // every row has the same pitch.
            t.Height = 1 + GlobalConfig.CommentAppearance.Config.FontSize * t.FontFamily.LineSpacing;
            // Size 25 is the standard comment size and keeps the row height.
            t.FontSize = t.Height * d.Size / 25d;

            // The text starts hidden and appears only once the visibility clock from
            // CreateAnimation runs.
            t.Visibility = Visibility.Hidden;
            t.FontFamily = System.Windows.SystemFonts.MessageFontFamily;
            Panel.SetZIndex(t, 999);

            Canvas.SetTop(t, h.Y + t.Height * d.LineNumber);
            // Centring example: a 1280-wide area and a 300-wide text give a left of h.X + 490.
            Canvas.SetLeft(t, h.X + (h.Width - t.ActualWidth) / 2);
        }

        public override IPlaybackController CreateAnimation(VisualDmItem d, double e, double f, float g)
        {
            var l = d.UIElement as DmText;

            var q = new DiscreteObjectKeyFrame(Visibility.Visible, new System.TimeSpan(0, 0, 0));
            // This hidden frame falls at the end of the five-second Duration, so the text
            // disappears as the clock completes.
            var q2 = new DiscreteObjectKeyFrame(Visibility.Hidden, new System.TimeSpan(0, 0, 5));

            ObjectAnimationUsingKeyFrames i = new ObjectAnimationUsingKeyFrames();
            i.Duration = TimeSpan.FromSeconds(5);
            i.KeyFrames.Add(q);
            i.KeyFrames.Add(q2);
            var b = i.CreateClock();
            l.ApplyAnimationClock(UIElement.VisibilityProperty, b);

            return new PlaybackController(b);
        }

        public override float ComputeOffset(VisualDmItem d, float e)
        {
            // VisibleTime 秒是弹幕的显示时间
            return 5;
        }
    }
}
