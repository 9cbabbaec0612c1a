/*
 * Implements a comment provider for Bilibili: it recognizes and hashes video URLs, searches
 * bangumi titles, expands a collection into episodes or pages, and downloads danmaku. Fetching
 * comments runs GetComments → GetCidFromUrl → GetAidAndPageAndCidAsync; a BV id is turned into a
 * number locally by dec, while an ep-style page is scraped for its initial state. When no cid
 * comes back, the view API is queried for one. The cid then drives the segmented protobuf API,
 * with the XML endpoint as fallback, and XML text flows through ParseInputString → ParseXml →
 * ParseXmlNodeToDmItem. HttpClientFactory must be set before any network method runs, and the
 * static conversion tables are filled once by the static constructor.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using DmEngine = Torlatro.DmEngine;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Zensatec.Provider;
using System.Net.Http;
using System.Diagnostics;
using System.ComponentModel.Composition;
using System.ComponentModel;
using PeldeRen.ClientLibrary.Tool;
using System.Globalization;
using System.Linq;
using Torlatro.DmEngine;
using ProtoBuf;
using PeldeRen.ClientLibrary.Provider.Bilibili.Protobuf;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    /// <summary>
    /// 提供对BiliBili.com弹幕的搜索、解析和加速服务。
    /// </summary>
    [Description("提供对BiliBili.com弹幕的搜索、解析和加速服务。")]
    [Export(typeof(ICommentProvider))]
    public class BilibiliProvider : ICommentProvider
    {
        /// <summary>
        /// Re-read on every access, so a change to CasEndPoint applies to the next request; the
        /// endpoint is joined by plain concatenation, so a configured value needs a trailing slash
        /// like the default.
        /// </summary>
        private static string SearchUrl
        {
            get { return (string.IsNullOrWhiteSpace(ClientConfiguration.Current.CasEndPoint) ? "http://api.bilibili.com/" : ClientConfiguration.Current.CasEndPoint) + "x/web-interface/search/all/v2?keyword={0}"; }
        }

        /// <summary>
        /// {0} takes the aid and {1} the page number; GetVideoInfo and GetCidFromUrl both fill it.
        /// </summary>
        private static string ParseWithoutListUrl
        {
            get { return (string.IsNullOrWhiteSpace(ClientConfiguration.Current.CasEndPoint) ? "http://api.bilibili.com/" : ClientConfiguration.Current.CasEndPoint) + "x/web-interface/view?aid={0}&page={1}"; }
        }

        /// <summary>
        /// {0} receives the whole URL, escaped with Uri.EscapeDataString.
        /// </summary>
        private static string ParseEpUrl
        {
            get { return (string.IsNullOrWhiteSpace(ClientConfiguration.Current.CasEndPoint) ? "http://api.bilibili.com/" : ClientConfiguration.Current.CasEndPoint) + "x/web-interface/view/detail?bvid={0}"; }
        }

        /// <summary>
        /// av号运算用表
        /// </summary>
        private static string table;
        /// <summary>
        /// Reverse of table: maps each of its 58 characters to its index, 0 to 57.
        /// </summary>
        private static Dictionary<char, int> tr;
        /// <summary>
        /// The six positions of the 12-character id that hold base-58 digits, least significant
        /// first, so s[0] = 11 is the ones digit.
        /// </summary>
        private static int[] s;
        /// <summary>
        /// xor and add are applied in opposite order by the two converters: EncodeId xors then
        /// adds, dec subtracts then xors, so each undoes the other.
        /// </summary>
        private static long xor;
        private static long add;

        /// <summary>
        /// BV到av的转换函数
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        static long dec(string x)
        {
            // Digit i is read from position s[i] and weighted by 58^i; if the digit at position 11
            // has index 3 and the one at position 10 has index 1, they add 3 + 1×58 = 61. A
            // character missing from table throws KeyNotFoundException, and an id shorter than 12
            // characters throws IndexOutOfRangeException.
            long r = 0;
            for (int i = 0; i < 6; i++)
            {
                r += tr[x[s[i]]] * (long)Math.Pow(58, i);
            }
            // Reverses EncodeId's last step first: subtract add, then xor.
            return (r - add) ^ xor;
        }

        /// <summary>
        /// av到BV的转换函数
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static string EncodeId(long x)
        {
            // Forward transform; dec reverses it exactly.
            x = (x ^ xor) + add;
            // The blanks of this template sit at indices 3, 4, 6, 8, 10 and 11, exactly the
            // positions listed in s, so the loop overwrites every one of them.
            char[] r = "BV1  4 1 7  ".ToCharArray();
            for (int i = 0; i < 6; i++)
            {
                // Digit i is floor(x / 58^i) mod 58. Only six digits are written, so any part of x
                // at or above 58^6 isn't carried into the id.
                r[s[i]] = table[(int)(x / (long)Math.Pow(58, i) % 58)];
            }
            return new string(r);
        }

        /// <summary>
        /// Builds the reverse lookup tr from table so that dec can map a character back to its
        /// digit. s lists the six positions of the id that carry digits; the others are the fixed
        /// "BV1", "4", "1" and "7" of the template in EncodeId.
        /// </summary>
        static BilibiliProvider()
        {
            table = "fZodR9XQDSUm21yCkr6zBqiveYah8bt4xsWpHnJE7jL5VG3guMTKNPAwcF";
            tr = new Dictionary<char, int>();
            for (int i = 0; i < 58; i++)
            {
                tr[table[i]] = i;
            }
            s = new int[] { 11, 10, 3, 8, 4, 6 };
            xor = 177451812;
            add = 8728348608;
        }

        /// <summary>
        /// 获取此弹幕提供商对应名称
        /// </summary>
        /// <returns>此弹幕提供商对应名称</returns>
        public override string ToString()
        {
            return this.DisplayName;
        }

        public int Version { get { return 20230617; } }

        /// <summary>
        /// 根据原始整理后的url获取url的hash值
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string GetHash(string url)
        {
            // Two letters followed by digits, such as av170001 or ep12345, take priority over the
            // cid form below; a BV id is left to the BV form.
            var rx = Regex.Match(url, @"/video(?:/(?<int>(?!BV)[a-zA-Z]{2}[0-9]+))", RegexOptions.IgnoreCase);
            if (rx.Success)
            {
                // The group keeps the two letters, so "/video/ep12345" yields
                // "...view?aid=ep12345".
                return string.Format("http://api.bilibili.com/x/web-interface/view?aid={0}", rx.Groups["int"]);
            }

            // Tried only when the two-letter form fails; "/cid/678" yields "...view?cid=678".
            var rx1 = Regex.Match(url, @"\/cid\/(?<int>\d+)", RegexOptions.IgnoreCase);
            if (rx1.Success)
            {
                return string.Format("http://api.bilibili.com/x/web-interface/view?cid={0}", rx1.Groups["int"]);
            }

            // A URL matching none of the three forms has no hash and yields null.
            var m = Regex.Match(url, @"/video/(?<BVid>BV[0-9A-z]+)", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                return null;
            }

            string p = m.Groups["BVid"].Value, r = m.Groups["aid"].Value, v = null;

            if (!string.IsNullOrWhiteSpace(p))
            {
                // The BV id is decoded to its number, and its decimal text becomes the first path
                // segment.
                var x = dec(p);
                r = x.ToString();
            }

            v = "1";
            if (m.Groups["cid"].Success)
            {
                v = m.Groups["cid"].Value;
            }
            else if (m.Groups["ep"].Success)
            {
                v = m.Groups["ep"].Value;
            }
            else if (m.Groups["ss"].Success)
            {
                v = m.Groups["ss"].Value;
            }

            return @"http://DmReceiver.Bilibili.com/" + r + "/" + v;
        }

        /// <summary>
        /// 验证目前的弹幕提供商能否处理指定网址
        /// </summary>
        /// <param name="url">目标url</param>
        /// <returns>是否可以处理</returns>
        public bool CheckUrl(string url)
        {
            // Checks run in order and the first hit returns true. This one accepts an optional
            // scheme, any subdomain of bilibili.com or bilibili.co ("com?" makes the m optional)
            // with a non-empty path, or a b23.tv short link.
            if (Regex.IsMatch(url, @"^(?:https?:\/\/)?(?:(?:.*\.)?bilibili\.com?\/.+|b23\.tv\/[A-Za-z0-9]+)", RegexOptions.IgnoreCase))
            {
                return true;
            }

            // Accepts "bilibili" anywhere with "video" somewhere after it, whatever the host.
            if (Regex.IsMatch(url, @"bilibili.*(video)", RegexOptions.IgnoreCase))
            {
                return true;
            }

            // The dot is unescaped, so any character may stand between "t" and "bilibili".
            if (Regex.IsMatch(url, "t.bilibili", RegexOptions.IgnoreCase))
            {
                return true;
            }

            // Any "/video/" path followed by two letters and digits passes, on any host.
            if (Regex.IsMatch(url, @"/video(?:/(?<int>[a-zA-Z]{2}[0-9]+))", RegexOptions.IgnoreCase))
            {
                return true;
            }

            if (Regex.IsMatch(url, @"bilibili.*(bangumi)", RegexOptions.IgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 指向该弹幕提供商的支持网址
        /// </summary>
        public string[] SupportUrls
        {
            // A fresh array is built on each access, so a caller that changes it affects only its
            // own copy.
            get { return new string[] { @"^(?:https?:\/\/)?(?:.*\.)?bilibili\.com?\/.+", "b23.tv/", @"bilibili\.com?\/.*\/av\d+", "b23.tv/", @"bilibili\.com?\/.*\/ep\d+", "b23.tv/", @"bilibili\.com?\/.*\/cid\/\d+", "b23.tv/" }; }
        }

        /// <summary>
        /// 获取此弹幕提供商的对外显示名
        /// </summary>
        /// <returns>此弹幕提供商对应名称</returns>
        public string DisplayName
        {
            get
            {
                return "Bilibili弹幕网";
            }
        }

        public IHttpClientFactory HttpClientFactory { get; set; }
        public IReadOnlyDictionary<string, string> ProviderConfig { get; set; }

        #region Search

        /// <summary>
        /// 负责对指定搜索条件的搜索
        /// </summary>
        /// <param name="condition">搜索条件</param>
        /// <returns>搜索返回的结果</returns>
        public async Task<SearchResult[]> Search(SearchConditions condition)
        {
            // WhenAll over a single task yields an array holding one result array; SelectMany
            // flattens it. Duplicate URLs keep their first entry, and since OrderBy is stable,
            // equal SortOrder values keep the API's order.
            var bangumi = await Task.WhenAll(this.SearchForBangumi(condition));

            var result = bangumi
                .SelectMany(r => r.ToArray())
                .GroupBy(r => r.Url).Select(r => r.First())
                .OrderBy(r => r.SortOrder).ToArray();
            return result;
        }

        private async Task<SearchResult[]> SearchForBangumi(SearchConditions condition)
        {
            //remove season
            var sanitizedKeyword = Regex.Replace(condition.Keyword, @"第.*[期|季]|OVA", "", RegexOptions.IgnoreCase).Trim();
            // Any failure, whether network, JSON or a null cover, yields an empty array instead of
            // failing Search.
            try
            {
                var url = string.Format(BilibiliProvider.SearchUrl, Uri.EscapeDataString(sanitizedKeyword));
                string webContent = null;
                webContent = await HttpClientFactory.GetHttpClient().GetStringAsync(url);

                var bilibiliRes = BilibiliSearchResult.FromJson(webContent);
                List<OtherBangumi> list = new List<OtherBangumi>();
                // A missing result or bangumi section counts as no hits.
                var otherDatum = bilibiliRes?.Result?.Bangumi ?? new OtherBangumi[0];
                list.AddRange(otherDatum);

                SearchResult[] releventResult = list.Select(m => new SearchResult
                {
                    Title = m.Title,
                    Url = m.Typeurl,
                    ImageUrl = m.Cover.StartsWith("http:") ? m.Cover : "http:" + m.Cover,
                    CommentCount = (int)m.DanmakuCount,
                    Details = "简介:" + m.Evaluate,
                    IsCollection = true,
                    Provider = this,
                    SortOrder = 0,
                }).ToArray();

                return releventResult;
            }
            catch (Exception)
            {
                return new SearchResult[] { };
            }
        }

        #endregion

        #region Parse

        /// <summary>
        /// 获取指定搜索结果的子搜索结果（即指番下的各话）
        /// </summary>
        /// <param name="collectionResult">指定搜索结果</param>
        /// <returns>子搜索结果</returns>
        public async Task<SearchResult[]> GetSubResults(SearchResult collectionResult)
        {
            // A URL holding "ss" followed by digits, or the media.bilibili.com/m form, is treated
            // as a season and listed from its episodes.
            var match = Regex.Match(collectionResult.Url, @"(ss(?<int>\d+))|(media.bilibili.com/m)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                return await ParseSeasonByHtmlSource(match.Groups["int"].Value);
            }

            // Anything else is treated as one video and split into its pages.
            return await GetVideoInfo(collectionResult);
        }

        private async Task<SearchResult[]> ParseSeasonByHtmlSource(string seasonId)
        {
            var res = await HttpClientFactory.GetHttpClient().GetStringAsync("http://bangumi.bilibili.com/jsonp/seasoninfo/" + seasonId);
            var result = BilibiliSeasonSection.FromJson(res);
            // Each main-section episode becomes one result through ToSearchResult; a null at any
            // level gives an empty array.
            return result?.Result?.MainSection?.Episodes?.Select(this.ToSearchResult).ToArray() ?? new SearchResult[0];
        }

        private async Task<SearchResult[]> GetVideoInfo(SearchResult collectionResult)
        {
            var http = HttpClientFactory.GetHttpClient();
            // Only the aid and page are used here; any cid in Item3 is ignored.
            var aidNpageNcid = await GetAidAndPageAndCidAsync(collectionResult.Url);
            string aid = aidNpageNcid.Item1;

            var url = string.Format(BilibiliProvider.ParseWithoutListUrl, aid, aidNpageNcid.Item2);
            var videoInfoText = await HttpClientExtensions.GetStringAsync(http, url, new Dictionary<string, string>()
            { //headers
                {"Referer", "http://www.bilibili.com/" }
            });

            // Code -101 in the response is reported as a login requirement before any parsing is
            // attempted.
            if (videoInfoText.Contains("\"code\":-101"))
            {
                throw new NeedLoginException("需要登录");
            }

            int pageCount = 0;
            VideoInfo videoInfo = null;
            // This response form carries only a page count, read from the digits after "__jp5=";
            // int.Parse throws if none follow.
            if (videoInfoText.Contains("__jp5="))
            {
                pageCount = int.Parse(Regex.Match(videoInfoText, @"(?<=__jp5=)(?<p>\d+)", RegexOptions.IgnoreCase).Groups["p"].Value);
            }
            else
            {
                videoInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<VideoInfo>(videoInfoText);
                pageCount = videoInfo.pages;
            }

            var parts = new List<SearchResult>(pageCount);

            // A count-only response gets synthesized page entries. With pageCount 3 and i = 1 the
            // title is "[P2/3] Title" and the URL ends "/av{aid}/index_2.html"; a single page gets
            // no prefix.
            if (videoInfo == null)
            {
                for (var i = 0; i < pageCount; i++)
                {
                    parts.Add(new SearchResult
                    {
                        Title = (pageCount == 1 ? "" : "[P" + (i + 1).ToString(CultureInfo.InvariantCulture) + "/" + pageCount.ToString() + "] ") + collectionResult.Title,
                        Url = "https://www.bilibili.com/video/av" + aid + "/index_" + (i + 1).ToString() + ".html",
                        Provider = this,
                        IsCollection = false,
                    });
                }
            }
            else if (videoInfo.parts != null)
            {
                // Each entry's key becomes the index number in the URL and its value the title.
                parts.AddRange(videoInfo.parts.Select(part => new SearchResult
                {
                    Title = part.Value,
                    Url = "https://www.bilibili.com/video/av" + aid + "/index_" + part.Key + ".html",
                    Provider = this,
                    IsCollection = false,
                }));
            }
            else
            {
                // Without page data, the collection URL itself is returned as the only entry.
                parts.Add(new SearchResult
                {
                    Title = videoInfo.title,
                    Url = collectionResult.Url,
                    Provider = this,
                    IsCollection = false,
                });
            }

            return parts.ToArray();
        }

        #endregion


        /// <summary>
        /// 解析指定弹幕输入网址
        /// </summary>
        /// <param name="input">输入网址</param>
        /// <returns>解析后的弹幕</returns>
        public async Task<List<DmItem>> ParseInputString(string input)
        {
            var bilibiliProvider = this;

            var doc = new XmlDocument();
            // With no resolver, external references in the document aren't fetched.
            doc.XmlResolver = null;
            // The text passes through both CommentProviderExtension helpers before LoadXml, which
            // throws XmlException on malformed input. The method contains no await, so it runs
            // synchronously.
            input = CommentProviderExtension.ReplaceLowOrderAsciiCharacters(bilibiliProvider, input);
            input = CommentProviderExtension.FixXmlElement(bilibiliProvider, input);
            doc.LoadXml(input);

            return bilibiliProvider.ParseXml(doc);
        }

        private async Task<string> TryGetCidFromEpService(string searchResultUrl)
        {
            var bilibiliProvider = this;

            var http = bilibiliProvider.HttpClientFactory.GetHttpClient();
            var url = string.Format(BilibiliProvider.ParseEpUrl, Uri.EscapeDataString(searchResultUrl));
            var epResult = JsonConvert.DeserializeObject<BilibiliParseEpResult>(await http.GetStringAsync(url));

            // A null or unsuccessful reply throws a plain Exception carrying the URL.
            if (epResult == null || !epResult.success)
            {
                throw new Exception("解析失败: " + searchResultUrl);
            }

            Trace.WriteLine(string.Format("aid={0}, page={1}, cid={2}", epResult.aid, epResult.page, epResult.cid));
            return epResult.cid.ToString();
        }

        public async Task<List<DmItem>> GetComments(string searchResultUrl)
        {
            var bilibiliProvider = this;

            // Every exception in this block, including the NeedLoginException thrown inside it, is
            // rethrown as a NeedLoginException. Its message holds the URL plus the original
            // message and stack trace.
            try
            {
                string cid = await bilibiliProvider.GetCidFromUrl(searchResultUrl);

                // A blank cid can't address any comment source, so it is reported as a login
                // requirement.
                if (string.IsNullOrWhiteSpace(cid))
                    throw new NeedLoginException(searchResultUrl);

                // The protobuf API is tried first; only an empty list falls back to the XML
                // endpoint.
                var danmakuFromApi = await GetDanmakuViaProtobufApi(cid);
                if (danmakuFromApi.Count > 0)
                {
                    return danmakuFromApi;
                }
                else
                {
                    danmakuFromApi = await GetDanmakuViaHttpV1Api(cid);
                    return danmakuFromApi;
                }
            }
            catch (Exception e) { throw new NeedLoginException(searchResultUrl + $"\nMessage: {e.Message}\nStack Trace:\n{e.StackTrace}"); }
        }

        private async Task<List<DmItem>> GetDanmakuViaHttpV1Api(string cid)
        {
            var bilibiliProvider = this;
            var httpV1Url = $"http://comment.bilibili.com/{cid}.xml";

            var http = bilibiliProvider.HttpClientFactory.GetHttpClient();
            var danmakus = await http.GetStringAsync(httpV1Url);

            // The downloaded XML goes through the same sanitizing and parsing as caller-supplied
            // input.
            return await bilibiliProvider.ParseInputString(danmakus);
        }


        private async Task<List<DmItem>> GetDanmakuViaProtobufApi(string cid)
        {
            var bilibiliProvider = this;
            var http = bilibiliProvider.HttpClientFactory.GetHttpClient();
            // Keyed by ID, so a comment repeated across segments keeps its last copy.
            var results = new Dictionary<long, DmItem>();
            // An HttpRequestException ends the loop and keeps the segments already gathered. Other
            // exceptions, such as a protobuf decoding error, propagate to GetComments.
            try
            {
                // Segments are numbered from 1; the loop has no fixed upper bound and stops at the
                // first segment without elements.
                for (int segment = 1; ; segment++)
                {
                    var url = $"https://api.bilibili.com/x/v2/dm/web/seg.so?type=1&oid={cid}&segment_index={segment}";
                    using (var stm = await http.GetStreamAsync(url))
                    {
                        var dmSeg = Serializer.Deserialize<DmSegMobileReply>(stm);
                        var elems = dmSeg?.Elems ?? new List<DanmakuElem>(0);
                        var items = elems.Select(bilibiliProvider.ParseProtoDanmaku).ToArray();
                        // A null reply counts as empty and ends the download.
                        if (items.Length == 0) break;
                        foreach (var item in items)
                        {
                            results[item.ID] = item;
                        }
                    }
                }
            }
            catch (HttpRequestException) { }

            // The list isn't sorted by Time here.
            return results.Values.ToList();
        }

        private DmItem ParseProtoDanmaku(DanmakuElem dm)
        {
            // Progress is in milliseconds, so 12345 becomes 12.345 seconds. A Pool value of 1 is
            // kept and every other value becomes 0, while the user id gets a "B" prefix as in the
            // XML parser.
            var item = new DmItem()
            {
                ID = dm.Id,
                Time = dm.Progress / 1000.0f,
                Color = (int)dm.Color,
                Message = dm.Content,
                Pool = dm.Pool == 1 ? 1 : 0,
                UserID = "B" + dm.midHash,
                Size = dm.Fontsize,
                Timestamp = dm.Ctime,
            };

            // Mode 4 maps to Bottom, 5 to Top, and every other value to Normal.
            switch (dm.Mode)
            {
                case 4:
                    item.Mode = DmEngine.TextMode.Bottom;
                    break;
                case 5:
                    item.Mode = DmEngine.TextMode.Top;
                    break;
                default:
                    item.Mode = DmEngine.TextMode.Normal;
                    break;
            }

            // Pool 1 overrides the mode above and always shows at the bottom.
            if (dm.Pool == 1)
            {
                item.Mode = DmEngine.TextMode.Bottom;
            }

            return item;
        }
        /// <summary>
        /// 通过网址查找Cid
        /// </summary>
        /// <param name="searchResultUrl">搜索结果</param>
        /// <returns>弹幕Cid</returns>
        private async Task<string> GetCidFromUrl(string searchResultUrl)
        {
            var bilibiliProvider = this;

            // The ep path may already supply a cid, in which case no request is made.
            var aidNpageNcid = await bilibiliProvider.GetAidAndPageAndCidAsync(searchResultUrl);
            if (!string.IsNullOrWhiteSpace(aidNpageNcid.Item3))
            {
                Trace.WriteLine("av" + aidNpageNcid.Item1 + "," + aidNpageNcid.Item2 + "," + aidNpageNcid.Item3);
                return aidNpageNcid.Item3;
            }

            // Otherwise the view API is asked for the cid by aid and page.
            var url = string.Format(BilibiliProvider.ParseWithoutListUrl, aidNpageNcid.Item1, aidNpageNcid.Item2);
            var http = bilibiliProvider.HttpClientFactory.GetHttpClient();
            var searchResultText = await HttpClientExtensions.GetStringAsync(http, url, new Dictionary<string, string>()
            {
                //headers
                {"Referer", "http://www.bilibili.com/" }
            });

            // The "__jp6=" prefix is stripped so that the rest parses as JSON.
            if (searchResultText.Contains("__jp6="))
            {
                searchResultText = searchResultText.Replace("__jp6=", "");
            }

            // Codes -101, -403 and -404 all end in NeedLoginException.
            if (searchResultText.Contains("\"code\":-101") || searchResultText.Contains("\"code\":-403") || searchResultText.Contains("\"code\":-404"))
            {
                throw new NeedLoginException("需要登录");
            }

            VideoInfo result;
            // For this form the cid is the digits after "cid=" following "EmbedPlayer"; no match
            // leaves it empty, which is caught below.
            if (searchResultText.Contains("__jp5="))
            {
                result = new VideoInfo();
                result.cid = Regex.Match(searchResultText, @"(?<=EmbedPlayer.+cid=)(\d+)", RegexOptions.IgnoreCase).Value;
            }
            else
            {
                result = JsonConvert.DeserializeObject<VideoInfo>(searchResultText);
            }

            // A blank cid is reported as a login requirement rather than returned.
            if (string.IsNullOrWhiteSpace(result.cid))
            {
                throw new NeedLoginException("需要登录");
            }

            Trace.WriteLine("av" + aidNpageNcid.Item1 + "," + aidNpageNcid.Item2 + "," + result.cid);
            return result.cid;
        }

        private async Task<Tuple<string, string, string>> GetAidAndPageAndCidAsync(string searchResultUrl)
        {
            var bilibiliProvider = this;

            // The BV form is tested first. Its aid comes from dec, its page is "1" and its cid
            // null, so GetCidFromUrl must query the view API.
            var match = Regex.Match(searchResultUrl, @"/video/(?<BVid>BV[0-9A-z]+)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                var bvid = match.Groups["BVid"].Value;
                var aid = match.Groups["aid"].Value;
                if (!string.IsNullOrWhiteSpace(bvid))
                {
                    aid = dec(bvid).ToString();
                }

                var page = "1";
                if (match.Groups["cid"].Success)
                {
                    page = match.Groups["cid"].Value;
                }
                else if (match.Groups["ep"].Success)
                {
                    page = match.Groups["ep"].Value;
                }
                else if (match.Groups["ss"].Success)
                {
                    page = match.Groups["ss"].Value;
                }

                return new Tuple<string, string, string>(aid, page, null);
            }

            // A two-letter prefix with digits, such as "/video/ep12345", gives the id "12345" to
            // look up in the page's own state.
            var ep = Regex.Match(searchResultUrl, @"/video(?:/[a-zA-Z]{2}(?<int>[0-9]+))", RegexOptions.IgnoreCase);
            if (ep.Success)
            {
                var epId = ep.Groups["int"].Value;
                // The page HTML is downloaded and the text from the "=" after __INITIAL_STATE__ up
                // to the first "};" is captured; Singleline lets the match span lines.
                var searchHtmlText = await bilibiliProvider.HttpClientFactory.GetHttpClient().GetStringAsync(searchResultUrl);
                var stateMatch = Regex.Match(searchHtmlText, @"(?<=__INITIAL_STATE__)=\{.+?\};", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (stateMatch.Success)
                {
                    // Trimming '=' and ';' leaves only the JSON object.
                    var bangumiEp = JsonConvert.DeserializeObject<BilibiliBangumiEp>(stateMatch.Value.Trim('=', ';'));
                    // The current episode is used if its id matches; otherwise the episode list is
                    // searched for it.
                    var epInfo = bangumiEp.EpInfo?.EpId.ToString() == epId
                        ? bangumiEp.EpInfo
                        : bangumiEp.EpList?.FirstOrDefault(e => e.EpId.ToString() == epId);

                    if (epInfo != null)
                    {
                        // Page is increased by one before use as the page parameter, so 0 becomes
                        // "1".
                        return new Tuple<string, string, string>(epInfo.Aid.ToString(), (epInfo.Page + 1).ToString(), epInfo.Cid.ToString());
                    }
                }
            }

            // Reached when neither form matches or the page state has no matching episode.
            throw new ArgumentException("无法解析的地址: " + searchResultUrl);
        }

        private List<DmItem> ParseXml(XmlDocument doc)
        {
            var items = new List<DmItem>();
            // The document must have a root element named "i", or SelectSingleNode returns null
            // and the loop throws.
            foreach (XmlNode node in doc.SelectSingleNode("i").ChildNodes)
            {
                // Only "d" elements are read, compared case-insensitively; entries that fail to
                // parse come back null and are dropped.
                if (node.Name.Equals("d", StringComparison.CurrentCultureIgnoreCase))
                {
                    var nodeItem = ParseXmlNodeToDmItem(node);

                    if (nodeItem != null)
                    {
                        items.Add(nodeItem);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// 将XML弹幕节点解析为弹幕
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private DmItem ParseXmlNodeToDmItem(XmlNode node)
        {
            DmItem item = null;
            try
            {
                // The p attribute is a comma list: 0 time, 1 mode, 2 size, 3 color, 4 timestamp, 6
                // user, 7 id; index 5 isn't read. "12.5,5,25,255,100,0,abc,42" gives Time 12.5,
                // Top, Size 25, Color 255, Timestamp 100, UserID "Babc" and ID 42.
                string[] dmAttributes = (node as XmlElement).GetAttribute("p").Split(',');
                item = new DmItem
                {
                    Time = float.Parse(dmAttributes[0], NumberFormatInfo.InvariantInfo),
                };
                switch (int.Parse(dmAttributes[1]))
                {
                    case 4:
                        item.Mode = DmEngine.TextMode.Bottom;
                        break;
                    case 5:
                        item.Mode = DmEngine.TextMode.Top;
                        break;
                    default:
                        item.Mode = DmEngine.TextMode.Normal;
                        break;
                }
                item.Size = int.Parse(dmAttributes[2]);
                item.Color = int.Parse(dmAttributes[3]);
                item.Timestamp = long.Parse(dmAttributes[4]);
                // Pool is always 0 for XML comments, whatever the attribute says.
                item.Pool = 0;
                item.UserID = "B" + dmAttributes[6];
                item.ID = long.Parse(dmAttributes[7]);
                item.Message = (node as XmlElement).InnerText;
            }
            catch
            {
                // A missing p attribute, too few fields or any unparsable field yields null
                // instead of throwing.
                item = null;
            }

            return item;
        }

        private SearchResult ToSearchResult(Episode ep)
        {
            // The title joins the short and long titles with "-", and the URL is built from the
            // episode id.
            return new SearchResult
            {
                Title = ep.Title + "-" + ep.LongTitle,
                Url = $"https://www.bilibili.com/video/{ep.Id}",
                Provider = this,
                IsCollection = false,
            };
        }
    }
}
