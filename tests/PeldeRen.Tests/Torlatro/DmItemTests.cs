using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using Torlatro.DmEngine;
using Xunit;

namespace PeldeRen.Tests.Torlatro
{
    public class DmItemTests
    {
        private static DmItem Comment(string message) =>
            new DmItem { ID = 7, UserID = "u1", Time = 12.5f, Mode = TextMode.Top, Color = 0xFF0000, Size = 25, Timestamp = 1500.5, Pool = 1, Message = message, Group = DmGroup.Personal };

        [Fact]
        public void ComparesAndHashesByContent()
        {
            Assert.Equal(Comment("hello"), Comment("hello"));
            Assert.Equal(Comment("hello").GetHashCode(), Comment("hello").GetHashCode());
            Assert.NotEqual(Comment("hello"), Comment("world"));
            Assert.NotEqual(Comment("hello"), new DmItem());
        }

        [Fact]
        public void XmlRoundTripKeepsAttributesAndMessageTextButNotTheGroup()
        {
            var serializer = new XmlSerializer(typeof(DmItem));
            var writer = new StringWriter();
            serializer.Serialize(writer, Comment("a < b"));

            var element = XElement.Parse(writer.ToString());
            Assert.Equal("a < b", element.Value);
            Assert.Equal("Top", (string)element.Attribute("Mode"));
            Assert.Equal("12.5", (string)element.Attribute("Time"));
            Assert.Null(element.Attribute("Provider"));

            var read = (DmItem)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal(Comment("a < b"), read);
            Assert.Null(read.Group);
        }

        [Fact]
        public void TextModeFilterHidesOnlyTheChosenKind()
        {
            var top = new VisualDmItem(Comment("top"));
            var white = new VisualDmItem(new DmItem { Mode = TextMode.Normal, Color = 0xFFFFFF });
            var items = new[] { top, white };

            VisualDmEngine.SetTextModeFilter(items, "Color", true);
            Assert.True(top.Ignored);
            Assert.False(white.Ignored);

            VisualDmEngine.SetTextModeFilter(items, "Normal", true);
            VisualDmEngine.SetTextModeFilter(items, "Top", false);
            Assert.False(top.Ignored);
            Assert.True(white.Ignored);
        }
    }
}
