/*
 * Recognises omofun page URLs with one regex, turns them into a hash key, and loads their
 * comments. GetComments rebuilds an omofun.tv page address from the regex groups and downloads it
 * with the injected HTTP client factory. It then passes the text to ParseInputString, which reads
 * a JSON "danmuku" array of string rows into DmItem objects. HttpClientFactory must be set before
 * comments are requested.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Zensatec.Provider;
using Torlatro.DmEngine;
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Linq;

namespace OmoFunDanmaku
{
    /// <summary>
    /// 提供对OmoFun网站的弹幕解析服务。
    /// </summary>
    [Export(typeof(ICommentProvider)), Description("提供对OmoFun网站的弹幕解析服务。"), DisplayName("")]
    class OmoFunCommentProvider : ICommentProvider
    {
        private IHttpClientFactory httpClientFactory;
        IReadOnlyDictionary<string, string> _config;
        private readonly Regex OmoRegex = new Regex(@"https?://[^/]*omofun[^/]*/(?<f>[a-zA-Z]+/)(?<e>[^/?#]+)(?:/(?<ep>[^/?#]+))?", RegexOptions.IgnoreCase);

        public int Version => 20220908;

        public string[] SupportUrls => new[] { "https://.*omofun[^/]*/[a-zA-Z]+/.*" };

        public string DisplayName => "OmoFun";

        public IHttpClientFactory HttpClientFactory
        {
            get => httpClientFactory;
            set
            {
                httpClientFactory = value;
            }
        }

        public IReadOnlyDictionary<string, string> ProviderConfig { get => _config; set => _config = value; }

        public bool CheckUrl(string url)
        {
            return OmoRegex.IsMatch(url);
        }

        /// <summary>
        /// Because f already ends in a slash, the example URL hashes to "omofun:vod//4/123", and
        /// without an episode to "omofun:vod///123". A non-matching URL returns null.
        /// </summary>
        public string GetHash(string url)
        {
            var m = OmoRegex.Match(url);
            if (m.Success)
            {
                var f = m.Groups["f"].Value;
                var e = m.Groups["e"].Value;
                var ep = m.Groups["ep"].Value;
                return "omofun:" + f + "/" + ep + "/" + e;
            }
            else
                return null;
        }

        public Task<SearchResult[]> Search(SearchConditions c)
        {
            throw new NotImplementedException();
        }

        public Task<SearchResult[]> GetSubResults(SearchResult c)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 获取弹幕文本
        /// </summary>
        /// <param name="searchResultUrl">弹幕地址中的URL或弹弹Play搜索结果</param>
        /// <returns>弹幕</returns>
        public async Task<List<DmItem>> GetComments(string searchResultUrl)
        {
            string input;
            var ms = OmoRegex.Match(searchResultUrl);
            var f = ms.Groups["f"].Value;
            var e = ms.Groups["e"].Value;
            var ep = ms.Groups["ep"].Value;
            input = "https://omofun.tv/" + f + e + (string.IsNullOrEmpty(ep) ? "" : "/" + ep);

            // HttpClientFactory must already be assigned, because its client performs the
            // download.
            return await ParseInputString(await HttpClientFactory.GetHttpClient().GetStringAsync(input));

        }

        /// <summary>
        /// 解析Json弹幕格式
        /// </summary>
        /// <param name="input">文件内容</param>
        /// <returns>弹幕</returns>
        public async Task<List<DmItem>> ParseInputString(string input)
        {
            List<string[]> yamlRes = null;
            // The empty prototype only supplies the shape for DeserializeAnonymousType, so the
            // JSON key must be named exactly "danmuku".
            var danmu = new { danmuku = new List<string[]>(0) };
            danmu = Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(input, danmu);
            yamlRes = danmu.danmuku;
            // The value is null when the key is absent or explicitly null.
            if (yamlRes == null)
                return new List<DmItem>(0);
            if (yamlRes.Count == 0)
                return new List<DmItem>(0);
            var cur = DateTimeOffset.UtcNow;
            // IDs start at the current Unix time in milliseconds and increase by one per accepted
            // row, so the items from one call get consecutive, distinct IDs.
            long curId = cur.ToUnixTimeMilliseconds();
            var entity = new List<DmItem>(yamlRes.Count);
            foreach (var i in yamlRes)
            {
                // Rows shorter than eight fields are dropped, although only fields 0, 1, 4 and 5
                // are read.
                if (i.Length < 8)
                    continue;
                try
                {
                    // The time is parsed with the invariant culture, so "12.5" reads the same
                    // under any locale. A blank user field becomes 未知用户, and every user ID gets an
                    // "[O]" prefix.
                    var it = new Torlatro.DmEngine.DmItem() { Time = float.Parse(i[0], CultureInfo.InvariantCulture), Message = i[4].Trim(), UserID = "[O]" + (string.IsNullOrWhiteSpace(i[5]) ? "未知用户" : i[5]), ID = curId++ };
                    // Every comment is shown in white.
                    it.Color = 0xffffff;
                    // Field 1 picks the display mode: "1" maps to Top, "U" to Bottom, and any other
                    // value scrolls as Normal.
                    switch (i[1])
                    {
                        case "1":
                            it.Mode = TextMode.Top;
                            break;
                        case "U":
                            it.Mode = TextMode.Bottom;
                            break;
                        default:
                            it.Mode = TextMode.Normal;
                            break;
                    }
                    entity.Add(it);
                }
                catch { }
            }
            // Accepted rows keep their input order. Any row that threw during parsing was silently
            // left out by the empty catch.
            return entity;
        }
    }
}
