/*
 * Tests comment items: value equality over their fields, and how the text-mode filter sets Ignored
 * on visual items. Filter calls are made one kind at a time, and each check takes a snapshot of
 * the three items' Ignored flags.
 */
using System.Linq;
using Torlatro.DmEngine;
using Xunit;

namespace PeldeRen.Tests.Torlatro
{
    public class DmItemTests
    {
        /// <summary>
        /// Every field is set, so the equality checks cover them all; only the message varies
        /// between calls.
        /// </summary>
        private static DmItem Comment(string message) =>
            new DmItem { ID = 7, UserID = "u1", Time = 12.5f, Mode = TextMode.Top, Color = 0xFF0000, Size = 25, Timestamp = 1500.5, Pool = 1, Message = message, Group = DmGroup.Personal };

        [Fact]
        public void ComparesAndHashesByContent()
        {
            Assert.Equal(Comment("hello"), Comment("hello"));
            Assert.Equal(Comment("hello").GetHashCode(), Comment("hello").GetHashCode());
            Assert.NotEqual(Comment("hello"), Comment("world"));
            // A default item differs from a filled one.
            Assert.NotEqual(Comment("hello"), new DmItem());
        }

        [Fact]
        public void TextModeFilterHidesTheKindsNotShownAndNeverShowsWhatTheContentFilterHid()
        {
            var top = new VisualDmItem(Comment("top"));
            var white = new VisualDmItem(new DmItem { Mode = TextMode.Normal, Color = 0xFFFFFF });
            // Marked Ignored up front, as if the content filter had hidden it; no text-mode call
            // below clears that flag.
            var filtered = new VisualDmItem(new DmItem { Mode = TextMode.Normal, Color = 0xFFFFFF }) { Ignored = true };
            var items = new[] { top, white, filtered };
            bool[] Ignored() => items.Select(i => i.Ignored).ToArray();

            // As the player passes fresh settings: every kind shown, the colour kind as "Colored".
            foreach (var mode in new[] { "Normal", "Top", "Bottom", "Colored" })
                VisualDmEngine.SetTextModeFilter(items, mode, true);
            Assert.Equal(new[] { false, false, true }, Ignored());

            // Turning off "Color" hides the red top comment, and turning off "Normal" hides the
            // white normal one. "Colored" later turns the same colour kind back on.
            VisualDmEngine.SetTextModeFilter(items, "Color", false);
            VisualDmEngine.SetTextModeFilter(items, "Normal", false);
            Assert.Equal(new[] { true, true, true }, Ignored());

            // The red top comment stays hidden while its colour is; the hidden normal one returns.
            VisualDmEngine.SetTextModeFilter(items, "Top", true);
            VisualDmEngine.SetTextModeFilter(items, "Normal", true);
            Assert.Equal(new[] { true, false, true }, Ignored());
            VisualDmEngine.SetTextModeFilter(items, "Colored", true);
            Assert.Equal(new[] { false, false, true }, Ignored());
        }
    }
}
