/*
 * Implements a comment provider that finds videos on one site, expands a collection into its
 * episodes or parts, and downloads each video's timed comments as DmItem lists. Search reads the
 * site's search reply and produces two kinds of result: bangumi entries, which carry their
 * BangumiInfo in CustomData, and ordinary video entries, which are ranked by a running SortOrder.
 * GetSubResults expands a collection either from that stored BangumiInfo or by scraping
 * window.videoInfo from the collection page. GetComments scrapes the current video id from a page,
 * posts offset requests to a comment-list endpoint, and hands each reply to ParseInputString.
 * HttpClientFactory must be assigned before Search, GetSubResults or GetComments run, because each
 * of them takes its client from it.
 */
using Zensatec.Provider;
using Torlatro.DmEngine;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.ComponentModel.Composition;

namespace PeldeRen.ClientLibrary.Provider.Fentaro
{
    /// <summary>
    /// The Export attribute lets a MEF container discover this class as an ICommentProvider. The
    /// DisplayName attribute is empty, while the DisplayName property returns the provider's name.
    /// </summary>
    [Description("提供对Acfun弹幕的搜索和解析服务")]
    [DisplayName("")]
    [Export(typeof(ICommentProvider))]
    public class FentaroProvider : ICommentProvider
    {
        public override string ToString()
        {
            return DisplayName;
        }

        public int Version
        {
            get
            {
                return 20210126;
            }
        }

        /// <summary>
        /// Builds a lowercase cache key from a video or bangumi URL, and returns null when neither
        /// pattern matches. For video URLs the part and id suffix is kept only when present:
        /// v/ac123_2_456 gives fentaro_123_2_456, and v/ac123 gives fentaro_123.
        /// </summary>
        public string GetHash(string url)
        {
            var matchVideoId = Regex.Match(url, @"www\.fentaro\.cn/v/ac(?<videoId>\d+)(_(?<part>\d+)_(?<id>\d+))?", RegexOptions.IgnoreCase);
            if (matchVideoId.Success)
            {
                var videoId = matchVideoId.Groups["videoId"].Value;
                var part = matchVideoId.Groups["part"].Value;
                var id = matchVideoId.Groups["id"].Value;
                if (!string.IsNullOrWhiteSpace(part))
                    return $"fentaro_{videoId}_{part}_{id}".ToLowerInvariant();
                return $"fentaro_{videoId}".ToLowerInvariant();
            }
            // The id group takes aa or aaa followed by digits, and the optional suffix takes any
            // run of digits and underscores. For example, aa5000_1_2 gives fentaro_aa5000_1_2.
            var match = Regex.Match(url, @"www\.fentaro\.cn/bangumi/(?<id>(aa|aaa)\d+)(_(?<fulltextmid>[\d_]+))?", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            if (!match.Success)
                return null;
            var aa = match.Groups["id"].Value;
            var fullTextMatch = match.Groups["fulltextmid"];
            // A bangumi link with no suffix hashes with a trailing "0". For example,
            // bangumi/aa5000 gives fentaro_aa5000_0.
            var fulltextmid = fullTextMatch.Success ? fullTextMatch.Value : "0";
            return $"fentaro_{aa}_{fulltextmid}".ToLowerInvariant();
        }

        public bool CheckUrl(string url)
        {
            // Accepts video and bangumi pages only on the www host, while search pages match with
            // or without it.
            if (Regex.IsMatch(url, @"www\.fentaro\.cn/(v/ac|bangumi/aa|bangumi/aaa)", RegexOptions.IgnoreCase))
                return true;
            if (Regex.IsMatch(url, @"fentaro\.cn/search", RegexOptions.IgnoreCase))
                return true;
            return false;
        }

        public string[] SupportUrls
        {
            get
            {
                return new string[]
                {
                    "http://www.fentaro.cn/",
                    "http://www.fentaro.tv/",
                    "https://www.fentaro.cn/",
                    "https://www.fentaro.tv/"
                };
            }
        }

        public string DisplayName
        {
            get
            {
                return "FentaRo";
            }
        }

        IHttpClientFactory _httpClientFactory;
        public IHttpClientFactory HttpClientFactory
        {
            get
            {
                return _httpClientFactory;
            }
            set
            {
                _httpClientFactory = value;
            }
        }

        IReadOnlyDictionary<String, String> _providerConfig;
        public IReadOnlyDictionary<String, String> ProviderConfig
        {
            get
            {
                return _providerConfig;
            }
            set
            {
                _providerConfig = value;
            }
        }

        public async Task<SearchResult[]> Search(SearchConditions condition)
        {
            // Removes each lazy match of the 看全部…相关视频 pattern from the keyword, then escapes what
            // remains into the query string.
            var keyword = Regex.Replace(condition.Keyword, "看全部(.*?)相关视频", "");
            string response = await HttpClientFactory.GetHttpClient().GetStringAsync("https://www.fentaro.cn/search?keyword=" + Uri.EscapeDataString(keyword));
            // Drops as many leading characters as that string holds (seven) and any trailing
            // semicolons, so that the rest can be parsed as JSON. A reply shorter than seven
            // characters makes Remove throw ArgumentOutOfRangeException.
            response = response.Remove(0, "看全部相关视频".Length).TrimEnd(';');
            var searchResponse = await Task.Run(() => JsonConvert.DeserializeObject<FentaroSearchResponse>(response));
            SearchResult[] searchResult1, searchResult2;
            if (searchResponse.success == false)
            {
                return new SearchResult[0];
            }
            // Bangumi entries get SortOrder 0 and keep the entry itself in CustomData, which lets
            // GetSubResults build episodes without another request. CommentCount is a popularity
            // score: views 10000, stows 20 and comments 5 give 100 + 20 + 20 = 140.
            searchResult1 = searchResponse.Data.Page.AiEntries.Select(a => new SearchResult()
            {
                Url = "http://www.fentaro.cn/bangumi/aa" + a.contentId,
                Title = "【番剧】" + a.title,
                Details = a.description,
                ImageUrl = a.titleImg,
                SortOrder = 0,
                IsCollection = true,
                Provider = this,
                CommentCount = (int)Math.Sqrt(a.views) + a.stows + a.comments * 4,
                CustomData = a
            }).ToArray();
            // Ordinary entries are numbered from 2 upward in list order, and entries with
            // parentChannelId 63 are left out. The lambda captures the counter, so it advances
            // while ToArray enumerates.
            int sortOrder = 2;
            searchResult2 = searchResponse.Data.Page.ListEntries.Where(a => a.parentChannelId != 63).Select(a => new SearchResult()
            {
                Url = "http://www.fentaro.cn/v/ac" + a.contentId,
                Title = a.title,
                Details = a.description,
                ImageUrl = a.titleImg,
                SortOrder = sortOrder++,
                IsCollection = true,
                Provider = this,
                CommentCount = (int)Math.Sqrt(a.views) + a.stows + a.comments * 4
            }).ToArray();
            // Bangumi results come first, followed by the video results in their numbered order.
            return searchResult1.Concat(searchResult2).ToArray();
        }

        public async Task<SearchResult[]> GetSubResults(SearchResult collectionResult)
        {
            // For a bangumi collection, episode i pairs groupIds[i] and videoIds[i] with
            // episodeName[i], so groupIds and episodeName must be at least as long as videoIds.
            // The URL built here fits GetHash's bangumi pattern: contentId 5000, group 1 and video
            // 2 give aa5000_1_2.
            if (collectionResult.CustomData is BangumiInfo)
            {
                var ai = (BangumiInfo)collectionResult.CustomData;
                List<SearchResult> searchResults = new List<SearchResult>();
                for (int i = 0; i < ai.videoIds.Count; i++)
                {
                    searchResults.Add(new SearchResult()
                    {
                        Url = "http://www.fentaro.cn/bangumi/aa" + ai.contentId + "_" + ai.groupIds[i] + "_" + ai.videoIds[i],
                        Title = ai.episodeName[i],
                        Provider = this,
                        IsCollection = false
                    });
                }
                return searchResults.ToArray();
            }
            else
            {
                string html = await HttpClientFactory.GetHttpClient().GetStringAsync(collectionResult.Url);
                // The group keeps everything up to the first semicolon after the assignment.
                string json_str = Regex.Match(html, "window.videoInfo =(.*?);", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
                // The captured text still starts with the space after '=', which the JSON parser
                // skips as whitespace.
                var videoInfo = JsonConvert.DeserializeObject<FentaroNormalVideoInfo>(json_str);
                // Part numbers in the URL are one-based: index 0 with id 77 under video 123 gives
                // v/ac123_1_77.
                var searchResults = videoInfo.videoList.Select(video => new SearchResult()
                {
                    Url = string.Format("http://www.fentaro.cn/v/ac{0}_{1}_{2}", videoInfo.id, video.index + 1, video.id),
                    Title = video.title,
                    Provider = this,
                    IsCollection = false
                }).ToArray();
                return searchResults;
            }
        }

        public async Task<List<DmItem>> GetComments(string searchResultUrl)
        {
            // Comments are collected in a ConcurrentBag, which keeps no insertion order, so the
            // returned list does not follow page order.
            var list = new ConcurrentBag<DmItem>();
            var client = HttpClientFactory.GetHttpClient();
            // Rewrites an https URL to http before the page is fetched.
            searchResultUrl = searchResultUrl.Replace("https://", "http://");
            var html = await client.GetStringAsync(searchResultUrl);
            // Line breaks are removed first so that JSON spread over several lines becomes one
            // line. The pattern needs a space after '=' and stops at the first semicolon.
            var dataStr = Regex.Match(Regex.Replace(html, @"[\r\n]", string.Empty), "window.videoInfo = (?<json>.*?);", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups["json"].Value;

            var danmuApiBaseUri = "https://www.fentaro.cn/rest/pc-direct/new-danmaku/list";
            var dataObj = JsonConvert.DeserializeObject<FentaroBangumiVideoInfo>(dataStr);
            // The page's current video id becomes the vid sent with every comment request.
            var currentVideoId = dataObj.currentVideoInfo.id;

            // page is an offset rather than a page number and grows by 30000 each round.
            // emptyPages counts replies that gave no items.
            int page = 0;
            int emptyPages = 0;
            do
            {
                // count is the offset plus 30000, so the first request sends position 0 and count
                // 30000, and the second sends position 30000 and count 60000.
                var body = new FormUrlEncodedContent(new[]{
                    new KeyValuePair<string,string>("vid", currentVideoId),
                    new KeyValuePair<string,string>("resourceType","2"),
                    new KeyValuePair<string,string>("position",page.ToString()),
                    new KeyValuePair<string,string>("count",(page + 30000).ToString()),
                });

                var response = await client.PostAsync(danmuApiBaseUri, body);
                var json = await response.Content.ReadAsStringAsync();
                var dmResult = await ParseInputString(json);
                foreach (var item in dmResult)
                {
                    list.Add(item);
                }
                page += 30000;
                // The loop ends after the third reply that yields no items. Empty replies need not
                // be consecutive, because a non-empty reply never resets the counter.
                if (dmResult.Count <= 0)
                    emptyPages++;
            } while (emptyPages < 3);

            return list.ToList();
        }

        /// <summary>
        /// Turns one comment-list JSON reply into DmItems. A null reply, a missing danmakus field
        /// or an empty array gives an empty list.
        /// </summary>
        public async Task<List<DmItem>> ParseInputString(string input)
        {
            var content = await Task.Run(() => JsonConvert.DeserializeObject<FentaroDanmuResponse>(input));
            if (content == null || content.danmakus == null || content.danmakus.Length <= 0) return new List<DmItem>();
            var resultList = new List<DmItem>(content.danmakus.Length);
            foreach (var d in content.danmakus)
            {
                DmItem item = new DmItem();
                // Only entries with danmakuType 0 are kept. For any other type, continue skips to
                // the next entry of the foreach.
                switch (d.danmakuType)
                {
                    case 0:
                        item.ID = d.danmakuId;
                        // Mode 4 maps to bottom text, mode 5 to top text, and every other mode to
                        // normal scrolling text.
                        switch (d.mode)
                        {
                            case 4:
                                item.Mode = TextMode.Bottom;
                                break;
                            case 5:
                                item.Mode = TextMode.Top;
                                break;
                            default:
                                item.Mode = TextMode.Normal;
                                break;
                        }
                        item.Size = 25;
                        item.Color = d.color;
                        // Dividing by 1000 turns a position of 12500 into 12.5.
                        item.Time = d.position / 1000f;

                        if (!string.IsNullOrWhiteSpace(d.body))
                            item.Message = d.body.Replace("\\r\\n", "\\n").Replace("\\r", "\\n").Trim();

                        // Entries whose body is empty or whitespace never reach the result.
                        if (string.IsNullOrWhiteSpace(item.Message)) continue;
                        item.UserID = "A" + d.userId;
                        item.Timestamp = d.createTime;
                        // Messages wrapped as (" … ") are dropped.
                        if (item.Message.StartsWith("(\"") && item.Message.EndsWith("\")"))
                        {
                            continue;
                        }
                        break;
                    default:
                        continue;
                }
                resultList.Add(item);
            }
            return resultList;
        }

        /// <summary>
        /// 解码Unicode string
        /// </summary>
        private string DecodeUnicode(string value)
        {
            var s = value.ToCharArray();
            var sb = new StringBuilder(s.Length);
            int i = 0;
            while (i < s.Length)
            {
                if (i <= s.Length - 6 && s[i] == '\\' && s[i + 1] == 'u')
                {
                    var charX = (char)int.Parse(s[i + 2] + "" + s[i + 3] + "" + s[i + 4] + "" + s[i + 5], NumberStyles.HexNumber);
                    sb.Append(charX);
                    i += 5;
                }
                else
                {
                    sb.Append(s[i]);
                }
                i++;
            }
            return sb.ToString();
        }

        private string GetRandomUserAgent()
        {
            var userAgents = new[] {
                "Mozilla/5.0 (X11; Ubuntu; Linux x86_64; rv:28.0) Gecko/20100101 Firefox/28.0",
                "User-Agent:Mozilla/5.0 (Windows NT 6.3; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/39.0.2171.71 Safari/537.36",
                "Prince/8.0 (Linux/2.6.32)",
                "Mozilla/5.0 (iPhone; CPU iPhone OS 12_2 like Mac OS X) AppleWebKit/605.1.15 (KHTML, like Gecko) CriOS/73.0.3683.103 Mobile/15E148 Safari/605.1.15",
                "Mozilla/5.0 (iPad; CPU OS 11_0 like Mac OS X) AppleWebKit/604.1.34 (KHTML, like Gecko) Version/11.0 Mobile/15A5341f Safari/604.1",
                "Mozilla/5.0 (Macintosh; U; Intel Mac OS X 10_6_8; en-us) AppleWebKit/534.50 (KHTML, like Gecko) Version/5.1 Safari/534.50",
                "Mozilla/5.0 (Windows NT 10.0; Trident/7.0; rv:11.0) like Gecko",
                "Mozilla/5.0 (Windows; U; Windows NT 5.2) Gecko/2008070208 Firefox/3.0.1",
                "Mozilla/5.0 (Windows; U; Windows NT 6.0 x64; en-US; rv:1.9pre) Gecko/2008072421 Minefield/3.0.2pre",
                "Mozilla/5.0 (Windows; U; Windows NT 6.1; en-GB; rv:1.9.1.17) Gecko/20110123 (like Firefox/3.x) SeaMonkey/2.0.12",
                "Mozilla/5.0 (Windows NT 5.2) AppleWebKit/534.30 (KHTML, like Gecko) Chrome/12.0.742.91 Safari/534.30",
                "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/58.0.3029.110 Safari/537.36 Maxthon/5.2.3.4000",
                "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/58.0.3029.110 Safari/537.36 Torlatro/49.0"
            };
            // Each call seeds a new Random from Environment.TickCount, so calls made within the
            // same tick pick the same entry.
            int index = new Random(Environment.TickCount).Next(0, userAgents.Length - 1);
            return userAgents[index];
        }
    }
}
