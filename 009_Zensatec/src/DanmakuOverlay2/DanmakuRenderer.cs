/*
 * Lays out comments in stacked rows centered in the safe area, each shown for five seconds.
 * RenderBatch finds how many rows fit and hands the items to a StackingEngine. RenderItem sizes
 * each hidden text element and places it by its LineNumber. CreateAnimation then flips it visible
 * and back to hidden with a keyframe clock wrapped in a PlaybackController.
 */
using Zensatec.Configuration;
using Zensatec.Player.Controls;
using Zensatec.Playback;
using DanmakuLayout;
using DanmakuLayout.Stacking;
using Torlatro.DmEngine;
using Playback;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using RectangleF = System.Drawing.RectangleF;

namespace DanmakuOverlay2
{
    class DanmakuRenderer : DanmakuRendererBase
    {
        public override void RenderBatch(VisualDmItem[] d, float screenCenterX, double fontSize, FontFamily fontFamily, double textWidth, double textHeight, RectangleF safeArea, int lineCount)
        {
            // Rows that fit equal the safe height divided by row height plus one: height 300, font
            // 24 and LineSpacing 1.25 give 300 / 31, which truncates to 9.
            int line = (int)(safeArea.Height / (fontSize * fontFamily.LineSpacing + 1));
            // A safe area shorter than one row falls back to the caller's lineCount.
            if (line == 0)
                line = lineCount;
            var row = new StackingEngine
            {
                Duration = 5,
                FontSize = fontSize,
                WindowWidth = textWidth,
                LineCount = line,
                MaxLineCount = lineCount
            };
            row.Arrange(d);
        }

        public override void RenderItem(VisualDmItem d, double depTime, double screenTime, double screenWidth, RectangleF safeArea)
        {
            var visual = d.UIElement as DmText;
            if (visual == null)
                return;
            // Uses the configured font size, not the batch fontSize, so rows match RenderBatch
            // only when the two agree.
            visual.Height = 1 + GlobalConfig.CommentAppearance.Config.FontSize * visual.FontFamily.LineSpacing;
            // Width is estimated as one square cell per character: height 31 and 10 characters
            // give 310.
            visual.Width = visual.Height * d.Message.Length;
            // Starts hidden; the clock from CreateAnimation makes it visible.
            visual.Visibility = Visibility.Hidden;
            visual.RenderTransform = Transform.Identity;
            Panel.SetZIndex(visual, 999);
            Canvas.SetTop(visual, safeArea.Y + visual.Height * d.LineNumber);
            Canvas.SetLeft(visual, safeArea.X + (safeArea.Width - visual.Width) / 2);
        }

        public override IPlaybackController CreateAnimation(VisualDmItem d, double animationPosition, double screenTime, float duration)
        {
            var visibleFrame = new DiscreteObjectKeyFrame(Visibility.Visible, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
            // This key time equals the animation duration, so the element hides exactly when the
            // clock ends.
            var hiddenFrame2 = new DiscreteObjectKeyFrame(Visibility.Hidden, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5)));

            var animationT = new ObjectAnimationUsingKeyFrames();
            animationT.Duration = new Duration(TimeSpan.FromSeconds(5));
            animationT.KeyFrames.Add(visibleFrame);
            animationT.KeyFrames.Add(hiddenFrame2);

            var clock = animationT.CreateClock();
            (d.UIElement as DmText).ApplyAnimationClock(UIElement.VisibilityProperty, clock);
            return new PlaybackController(clock);
        }

        public override float ComputeOffset(VisualDmItem d, float animationPosition)
        {
            // Returns 5 for every item and position.
            return 5;
        }
    }
}
