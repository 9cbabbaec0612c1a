/*
 * Checks the three comment layout engines on short, identical comments: the collision engine for
 * scrolling comments, the lane engine for top comments and the stacking engine for bottom
 * comments. Each engine arranges an array of VisualDmItem in place by setting LineNumber and
 * ScreenNumber, which the tests then read back.
 */
using System.Linq;
using DanmakuLayout.Collision;
using DanmakuLayout.Lanes;
using DanmakuLayout.Stacking;
using Torlatro.DmEngine;
using Xunit;

namespace PeldeRen.Tests.Player
{
    public class LayoutEngineTests
    {
        /// <summary>
        /// Each comment gets its index as ID and the same message, so all of them have the same
        /// width.
        /// </summary>
        private static VisualDmItem[] Comments(TextMode mode, params float[] times) =>
            times.Select((t, i) => new VisualDmItem { ID = i, Time = t, Mode = mode, Message = "comment" }).ToArray();

        [Fact]
        public void ScrollingCommentsTakeFreeRowsAndOverflowToTheNextScreen()
        {
            var items = Comments(TextMode.Normal, 0f, 0f, 0f, 10f);
            var engine = new CollisionEngine { LineCount = 3, Duration = 5, FontSize = 25, WindowWidth = 800 };

            engine.Arrange(items);

            Assert.Equal(new[] { (0, 0), (1, 0), (2, 0) }, items.Take(3).Select(i => (i.LineNumber, i.ScreenNumber)));
            // The first row is free again once its comment's tail has left the right edge.
            Assert.Equal((0, 0), (items[3].LineNumber, items[3].ScreenNumber));

            var crowded = Comments(TextMode.Normal, 0f, 0f, 0f);
            new CollisionEngine { LineCount = 2, Duration = 5, FontSize = 25, WindowWidth = 800 }.Arrange(crowded);
            // With two rows and three simultaneous comments, the third spills over to row 0 of the
            // next screen.
            Assert.Equal((0, 1), (crowded[2].LineNumber, crowded[2].ScreenNumber));
        }

        [Fact]
        public void TopCommentsFillRowsFromTheTopUpToTheRowCap()
        {
            var items = Comments(TextMode.Top, 0f, 1f, 2f, 6f);
            var engine = new LaneEngine { LineCount = 5, MaxLineCount = 2, Duration = 5 };

            engine.Arrange(items);

            // MaxLineCount limits top comments to 2 rows even though 5 exist: the comments at
            // times 0 and 1 take rows 0 and 1, the one at time 2 moves to screen 1, and the one at
            // time 6 reuses row 0 after the first comment's 5 seconds are over.
            Assert.Equal(new[] { (0, 0), (1, 0), (0, 1), (0, 0) }, items.Select(i => (i.LineNumber, i.ScreenNumber)));
        }

        [Fact]
        public void BottomCommentsStackUpFromTheBottomRow()
        {
            var items = Comments(TextMode.Bottom, 0f, 1f, 5f);
            var engine = new StackingEngine { LineCount = 4, Duration = 5 };

            engine.Arrange(items);

            // Row 3 is the bottom of 4 rows; the comment at time 1 stacks above it while the first
            // is still shown, and at time 5 the first has just ended, so row 3 is free again.
            Assert.Equal(new[] { 3, 2, 3 }, items.Select(i => i.LineNumber));
            Assert.All(items, i => Assert.Equal(0, i.ScreenNumber));
        }
    }
}
