/*
 * Wraps the MediaInfo library to read stream counts, duration and the full text report of a media
 * file, and parses that report text to judge HDR video and to extract chapter marks. The text
 * returned by GetMediaInfoText is what JudgeHdrVideo and GetMediaMenuChapters take as input. Each
 * method that opens a file closes it in a finally block and returns a fallback value when an
 * exception is thrown.
 */
using MediaInfo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Zensatec.Player.MediaInfo
{
    public abstract class MediaInfoHelper
    {
        public static bool JudgeHdrVideo(string mediaInfoText, out double maxLuminance)
        {
            bool result = false;
            // The default of 600 is kept unless a parsed maximum of at least 400 is found.
            maxLuminance = 600.0;
            Dictionary<string, Dictionary<string, string>> dict = ParseMediaInfoToDict(mediaInfoText);
            string key = dict.Keys.FirstOrDefault(x => x.StartsWith("Video"));
            if (string.IsNullOrWhiteSpace(key))
            {
                return result;
            }
            Dictionary<string, string> originValue = dict[key];
            bool hasHdrFormat = originValue.ContainsKey("hdr_format") || originValue.ContainsKey("hdr_format_compatibility");
            bool isBt2020 = originValue.Any(x => x.Key == "color_space" && x.Value.Contains("BT.2020"));
            bool isPq = originValue.Any(x => x.Key == "transfer_characteristics" && x.Value == "PQ");
            // HDR requires PQ transfer plus either an HDR format key or a BT.2020 colour space.
            if (!((hasHdrFormat || isBt2020) && isPq))
            {
                return result;
            }

            result = true;
            if (!originValue.TryGetValue("luminance", out var lum))
            {
                return result;
            }
            // The luminance value is split on ", " into lines and parsed with discardEmptyKeys
            // false, so every pair lands in the preset "Video" section. For example, "min: 0.01
            // cd/m2, max: 1000 cd/m2" gives key "max" with value " 1000 cd/m2".
            if (!ParseMediaInfoToDict(lum.Replace(", ", Environment.NewLine), false)["Video"].TryGetValue("max", out string maxText))
            {
                return result;
            }
            // Continuing the example, removing " cd/m2" leaves " 1000", which parses to 1000 and
            // replaces the default. A value of 300 would leave it at 600.
            double lum_maxLum = double.Parse(maxText.Replace(" cd/m2", string.Empty));
            if (lum_maxLum >= 400.0)
            {
                maxLuminance = lum_maxLum;
            }
            return result;
        }

        /// <summary>
        /// A line without a colon starts a new section named by the whole line. A line with a colon
        /// adds to the most recently added section. When discardEmptyKeys is false, no sections are
        /// created, and all pairs go into "Video".
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> ParseMediaInfoToDict(object mediaInfoResult, bool discardEmptyKeys = true)
        {
            var dict = new Dictionary<string, Dictionary<string, string>>();
            if (!discardEmptyKeys)
            {
                dict.Add("Video", new Dictionary<string, string>());
            }

            var reader = new StringReader(((string)mediaInfoResult).Replace("\r", string.Empty));
            while (true)
            {
                var originStr = reader.ReadLine();
                if (originStr == null)
                {
                    break;
                }

                if (string.IsNullOrWhiteSpace(originStr))
                {
                    continue;
                }

                if (originStr.Contains(":"))
                {
                    var lastDict = dict.LastOrDefault().Value;
                    var splitIndex = originStr.IndexOf(':');
                    var key = originStr.Substring(0, splitIndex);
                    // The key is the untrimmed text before the first colon, and the value is
                    // everything after it, also untrimmed.
                    var value = originStr.Substring(splitIndex + 1, originStr.Length - key.Length - 1);
                    // A repeated key in the same section overwrites the earlier value.
                    lastDict[key] = value;
                }
                else if (discardEmptyKeys)
                {
                    dict.Add(originStr, new Dictionary<string, string>());
                }
            }

            return dict;
        }

        public static int GetSubtitleCount(string filePath)
        {
            var mediaInfo = new global::MediaInfo.MediaInfo();
            try
            {
                mediaInfo.Open(filePath);
                // Counts text (subtitle) streams; -1 signals that opening or reading failed.
                return mediaInfo.Count_Get(StreamKind.Text);
            }
            catch
            {
                return -1;
            }
            finally
            {
                mediaInfo.Close();
            }
        }

        public static string GetMediaInfoText(string filePath)
        {
            var mediaInfo = new global::MediaInfo.MediaInfo();
            try
            {
                mediaInfo.Open(filePath);
                return mediaInfo.Inform();
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                mediaInfo.Close();
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CC0087:检测到代码中包含毫无意义的初始化。", Justification = "<挂起>")]
        public static MediaInformation ParseMediaInformation(string filePath)
        {
            var mediaInfo = new global::MediaInfo.MediaInfo();
            var result = new MediaInformation();
            try
            {
                mediaInfo.Open(filePath);
                // The general-stream duration text is treated as milliseconds; text that cannot be
                // parsed gives TimeSpan.Zero.
                string videoText = mediaInfo.Get(StreamKind.General, 0, "Duration", InfoKind.Text);

                result.VideoCount = mediaInfo.Count_Get(StreamKind.Video);
                if (double.TryParse(videoText, out double result2))
                {
                    result.Duration = TimeSpan.FromMilliseconds(result2);
                }
                else
                {
                    result.Duration = TimeSpan.Zero;
                }

                return result;
            }
            catch
            {
                // If an exception is thrown, whatever fields were set before it are returned.
                return result;
            }
            finally
            {
                mediaInfo.Close();
            }
        }

        public static List<(TimeSpan Time, string Name)> GetMediaMenuChapters(string mediaInfoText)
        {
            try
            {
                // Takes the lines after the first line starting with "Menu", stopping at the first
                // line starting with "Text".
                var menus = mediaInfoText.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).SkipWhile(x => !x.StartsWith("Menu")).Skip(1).TakeWhile(x => !x.StartsWith("Text")).ToArray();
                List<(TimeSpan, string)> resoult = new List<(TimeSpan, string)>(menus.Length);
                foreach (var line in menus)
                {
                    // Group 1 is the text before the first "." followed by three digits, and group
                    // 3 is what follows those digits. "00:01:30.500 : Intro" yields 00:01:30,
                    // dropping the milliseconds, and the name "Intro".
                    var match = new Regex(@"(.*?)\.([0-9]{3})(.*)").Match(line);
                    TimeSpan span = TimeSpan.Parse(match.Groups[1].Value);
                    string name = match.Groups[3].Value.Trim().Trim(new char[] { ':' }).Trim();
                    resoult.Add((span, name));
                }
                return resoult;
            }
            catch
            {
                // Any line that fails to parse discards every chapter, not just that line.
                return new List<(TimeSpan, string)>(0);
            }
        }
    }
}
