/*
 * Converts subtitles between SubRip, SubStationAlpha and WebVTT text, and turns SubStationAlpha
 * dialogue into danmaku items. The two loaders read a whole file into SubtitleItem lists holding
 * start, end and text. The two writers turn such a list back into SRT or WebVTT text joined with
 * CRLF. ConvertAssToDmItems reuses LoadFromAss, so both get the same tag stripping. The class
 * keeps no fields, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Zensatec.Player.Subtitle
{
    public class SubtitleConverter
    {
        /// <summary>
        /// 从 SubRip 格式的字幕文件加载字幕
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public List<SubtitleItem> LoadFromSrt(string filePath)
        {
            var lines = File.ReadAllLines(filePath);
            var output = new List<SubtitleItem>();
            // Strips any SRT-style timestamp, such as 00:01:02,500, out of text lines.
            var reg = new Regex(@"(\d\d):(\d\d):(\d\d),(\d\d\d)");
            var loadingState = "number";
            SubtitleItem subTitleItem = null;
            // States run "number" (waiting for a cue number line), "index" (the time line), "line", then
            // "blank", which keeps appending text lines until an empty line returns the parser to
            // "number".
            foreach (var line in lines)
            {
                switch (loadingState)
                {
                    case "index":
                        {
                            // If the line lacks a "-->" pair, the groups are empty and ParseExact
                            // throws FormatException.
                            var match = Regex.Match(line, @"(?<start>\S+)\s*-->\s*(?<end>\S+)");
                            subTitleItem.StartTime = TimeSpan.ParseExact(match.Groups["start"].Value, @"hh\:mm\:ss\,fff",
                                                                         CultureInfo.InvariantCulture);
                            subTitleItem.EndTime = TimeSpan.ParseExact(match.Groups["end"].Value, @"hh\:mm\:ss\,fff",
                                                                       CultureInfo.InvariantCulture);
                            loadingState = "line";
                        }
                        break;
                    case "line":
                        {
                            subTitleItem.Text = reg.Replace(line, string.Empty);
                            loadingState = "blank";
                        }
                        break;
                    case "blank":
                        {
                            if (string.IsNullOrEmpty(line))
                            {
                                loadingState = "number";
                                // This break leaves the switch. A blank line ends the cue, so a
                                // digits-only line is taken as a cue number only after the
                                // previous cue's text has ended.
                                break;
                            }
                            subTitleItem.Text = subTitleItem.Text + "\r\n" + reg.Replace(line, string.Empty);
                            loadingState = "blank";
                        }
                        break;
                    default:
                        {
                            if (!string.IsNullOrEmpty(line) && Regex.IsMatch(line, @"^\d+$"))
                            {
                                // Each cue is stored only when the next cue number arrives. The
                                // last cue is stored after the loop.
                                if (subTitleItem != null) output.Add(subTitleItem);
                                subTitleItem = new SubtitleItem();
                                loadingState = "index";
                            }
                        }
                        break;
                }
            }
            if (subTitleItem != null) output.Add(subTitleItem);
            return output;
        }
        /// <summary>
        /// 从 SubStationAlpha 格式字幕文件加载字幕
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public List<SubtitleItem> LoadFromAss(string filePath)
        {
            var lines = File.ReadAllLines(filePath);
            // The split is limited to ten fields, so commas inside the dialogue text stay in field
            // 9. Fields 1 and 2 are the start and end times; for example, "0:01:02.50" parses as
            // 62.5 seconds.
            var output = lines.Where(l => l.StartsWith("Dialogue:"))
                              .Select(l => l.Split(new[] { ',' }, 10))
                              .Select(dialogue =>
                                         {
                                             var item = new SubtitleItem();
                                             item.StartTime = TimeSpan.Parse(dialogue[1], CultureInfo.InvariantCulture);
                                             item.EndTime = TimeSpan.Parse(dialogue[2], CultureInfo.InvariantCulture);
                                             item.Text = dialogue[9];
                                             return item;
                                         })
                              .ToList();
            var timeReg = new Regex(@"\{.*?\}");
            var textReg = new Regex(@"(?<={|^).*?(?=}|$)");
            foreach (var item in output)
            {
                // Removes every override block lazily, so "{\b1}Hello{\b0}" becomes "Hello".
                if (item.Text.Contains("{\\") && item.Text.Contains("}"))
                {
                    item.Text = timeReg.Replace(item.Text, string.Empty);
                }
                // The text runs up to the first closing brace left in it, or to its end.
                if (textReg.IsMatch(item.Text))
                {
                    item.Text = textReg.Match(item.Text).Value;
                }
                // After the removal above, "{\" can only remain when the text had no closing
                // brace.
                if (item.Text.Contains("{\\"))
                {
                    item.Text = item.Text.Replace("{\\", "\r\n");
                }
                if (item.Text.Contains("{/\\"))
                {
                    item.Text = item.Text.Replace("{/\\", "\r\n");
                }
            }
            // Drops entries left empty, for example lines that held only override tags.
            output.RemoveAll(i => string.IsNullOrEmpty(i.Text));
            return output;
        }
        /// <summary>
        /// 创建 WebVTT 字幕文本
        /// </summary>
        /// <param name="subtitleItems">字幕条目列表</param>
        public string CreateVtt(List<SubtitleItem> subtitleItems)
        {
            var output = new List<string>(subtitleItems.Count * 6);
            output.Add("WEBVTT");
            output.Add(string.Empty);
            // Each cue becomes a time line, a text line and a blank line. The "hh" format shows
            // only the hours part of the TimeSpan, so any days in it are not written.
            foreach (var item in subtitleItems)
            {
                output.Add(item.StartTime.ToString(@"hh\:mm\:ss\.fff") + " --> " +
                           item.EndTime.ToString(@"hh\:mm\:ss\.fff"));
                // The ampersand is escaped first so that the entities added for angle brackets are
                // not escaped again.
                output.Add(item.Text.Trim().Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
                output.Add(string.Empty);
            }
            // With an empty list, the result is just "WEBVTT" followed by CRLF.
            return string.Join("\r\n", output);
        }
        /// <summary>
        /// 创建SubRip的字幕文本
        /// </summary>
        /// <param name="subtitleItems">字幕条目列表</param>
        public string CreateSrt(List<SubtitleItem> subtitleItems)
        {
            var output = new List<string>(subtitleItems.Count * 4);
            for (var i = 0; i <= subtitleItems.Count - 1; i++)
            {
                var item = subtitleItems[i];
                // Cue numbers start at 1. An empty list gives an empty string.
                output.Add($"{i + 1}");
                output.Add(item.StartTime.ToString(@"hh\:mm\:ss\,fff") + " --> " +
                           item.EndTime.ToString(@"hh\:mm\:ss\,fff"));
                output.Add(item.Text.Trim());
                output.Add(string.Empty);
            }
            return string.Join("\r\n", output);
        }
        /// <summary>
        /// 判断字幕文件是否像弹幕 ass 内容
        /// </summary>
        /// <param name="filePath">字幕文件路径</param>
        public bool IsDanmakuAss(string filePath)
        {
            // ToLower makes the extension check case-insensitive for ".ass" and ".ssa".
            var extension = Path.GetExtension(filePath).ToLower();
            if (extension != ".ass" && extension != ".ssa") return false;
            var lines = File.ReadAllLines(filePath).Where(line => line.StartsWith("Dialogue:")).ToArray();
            // This is true only when strictly more than half of the dialogue lines contain "\pos".
            // For example, 5 of 8 gives 10 > 8, which is true, while 4 of 8 gives 8 > 8, which is
            // false. A file with no dialogue lines gives false.
            return lines.Count(line => line.Contains(@"\pos")) * 2 > lines.Length;
        }
        /// <summary>
        /// 将 ass 字幕解析为弹幕条目
        /// </summary>
        /// <param name="filePath">字幕文件路径</param>
        public List<Torlatro.DmEngine.DmItem> ConvertAssToDmItems(string filePath)
        {
            return LoadFromAss(filePath)
                .Select(item =>
                {
                    // Only the start time is kept, in seconds, so a cue at 0:01:02.50 becomes
                    // 62.5. The end time is dropped.
                    var dm = new Torlatro.DmEngine.DmItem { Time = (float)item.StartTime.TotalSeconds };
                    dm.Message = item.Text;
                    return dm;
                })
                .ToList();
        }
    }
}
