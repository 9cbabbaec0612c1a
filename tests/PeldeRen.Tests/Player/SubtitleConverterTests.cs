/*
 * Tests SubtitleConverter on temporary files. It loads an SRT file and writes it back as WebVTT
 * and SRT, and it checks when an ASS file is taken as positioned comments. Dispose deletes the SRT
 * file, and the ASS test deletes its own file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zensatec.Player.Subtitle;

namespace PeldeRen.Tests.Player
{
    public class SubtitleConverterTests : IDisposable
    {
        private readonly string m_file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".srt");

        public void Dispose()
        {
            File.Delete(m_file);
        }

        [Fact]
        public void ConvertsSubRipToWebVtt()
        {
            File.WriteAllLines(m_file, new[]
            {
                "1", "00:00:01,500 --> 00:00:03,000", "Hello <b>&", "second line", "",
                "2", "00:01:02,250 --> 00:01:04,000", "Bye 00:00:09,000", ""
            });
            var converter = new SubtitleConverter();

            // The text "Bye 00:00:09,000" comes back as "Bye ", with the timestamp inside the text
            // removed.
            List<SubtitleItem> items = converter.LoadFromSrt(m_file);

            Assert.Equal(2, items.Count);
            Assert.Equal(TimeSpan.FromSeconds(62.25), items[1].StartTime);
            Assert.Equal("Bye ", items[1].Text);
            // The VTT output starts with a header, uses "." before the milliseconds, escapes <, >
            // and &, ends lines with CRLF and drops the trailing space of "Bye ".
            Assert.Equal("WEBVTT\r\n\r\n00:00:01.500 --> 00:00:03.000\r\nHello &lt;b&gt;&amp;\r\nsecond line\r\n\r\n" +
                         "00:01:02.250 --> 00:01:04.000\r\nBye\r\n", converter.CreateVtt(items));
            // Converting back restores the numbering and the "," before the milliseconds.
            Assert.StartsWith("1\r\n00:00:01,500 --> 00:00:03,000\r\n", converter.CreateSrt(items));
        }

        [Fact]
        public void TakesAnAssAsCommentsOnlyWhenMostLinesArePositioned()
        {
            var ass = Path.ChangeExtension(m_file, ".ass");
            File.WriteAllLines(ass, new[]
            {
                @"Dialogue: 0,0:00:01.00,0:00:02.00,Default,,0,0,0,,{\pos(10,20)}a",
                @"Dialogue: 0,0:00:02.00,0:00:03.00,Default,,0,0,0,,{\pos(10,40)}b",
                @"Dialogue: 0,0:00:03.00,0:00:04.00,Default,,0,0,0,,c"
            });
            var converter = new SubtitleConverter();
            try
            {
                // Two of the three lines carry \pos, which is enough for the file to count as
                // comments.
                Assert.True(converter.IsDanmakuAss(ass));
                // The unpositioned line "c" is converted as well.
                Assert.Equal(new[] { "a", "b", "c" }, converter.ConvertAssToDmItems(ass).Select(d => d.Message));
                File.WriteAllText(m_file, File.ReadAllText(ass));
                // Identical content under an .srt path is not taken as comments, so the path's
                // extension takes part in the check.
                Assert.False(converter.IsDanmakuAss(m_file));
            }
            finally
            {
                File.Delete(ass);
            }
        }
    }
}
