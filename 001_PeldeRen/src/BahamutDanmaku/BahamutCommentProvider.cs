/*
 * Implements a comment provider, exported through MEF, for one video site's pages. It recognises
 * page URLs by their trailing serial number and posts that number to the site's danmaku endpoint.
 * The returned JSON array is converted into DmItem objects with packed RGB colours and times in
 * seconds. Search converts the keyword to Traditional Chinese and queries a JSON search service,
 * reading the reply with XPath. The host is expected to assign HttpClientFactory and
 * ProviderConfig before any request method runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Chinese;
using Zensatec.Provider;
using HtmlAgilityPack;
using PeldeRen.ClientLibrary.Provider.Gamer;
using Torlatro.DmEngine;
using Newtonsoft.Json;
namespace BahamutDanmaku
{
    [Export(typeof(ICommentProvider))]
    [DisplayName("巴哈姆特动画疯")]
    [Description("提供对巴哈姆特动画疯网站的在线弹幕加载功能")]
    class BahamutCommentProvider : ICommentProvider
    {
        /// <summary>
        /// The lookbehind keeps the URL prefix out of the match, so group 1 holds only the serial
        /// digits. The trailing $ rejects URLs with anything after those digits: for example,
        /// "...animeVideo.php?sn=12345" yields "12345".
        /// </summary>
        readonly Regex regex =
            new Regex(@"(?<=^https?://ani\.gamer\.com\.tw/animeVideo\.php\?sn=)(\d+)$", RegexOptions.IgnoreCase);

        public int Version => 20230617;

        /// <summary>
        /// The hash is "gamer" plus the serial, so "...?sn=12345" gives "gamer12345". It is null
        /// when the URL does not match.
        /// </summary>
        public string GetHash(string c)
        {
            var m = regex.Match(c);
            if (m.Success)
                return "gamer" + m.Groups[1].Value;
            else
                return null;
        }

        IHttpClientFactory httpClientFactory;

        /// <summary>
        /// Uses the same regex as GetHash, so any URL accepted here also yields a non-null hash.
        /// </summary>
        public bool CheckUrl(string c)
        {
            return regex.IsMatch(c);
        }

        public string[] SupportUrls => new[] { "https://ani.gamer.com.tw/animeVideo.php?sn=*" };

        public string DisplayName => "巴哈姆特动画疯";

        public IHttpClientFactory HttpClientFactory
        {
            get => httpClientFactory;
            set => httpClientFactory = value;
        }

        IReadOnlyDictionary<string, string> _ProviderConfig;

        public IReadOnlyDictionary<string, string> ProviderConfig
        {
            get => _ProviderConfig;
            set => _ProviderConfig = value;
        }

        /// <summary>
        /// Optional user-agent and cookie headers come from ProviderConfig. The proxy is taken from
        /// the factory's handler for the empty key when that handler has one enabled, and otherwise
        /// from the system proxy.
        /// </summary>
        private WebClient GetWebClient()
        {
            WebClient w = new WebClient();
            if (ProviderConfig.ContainsKey("user-agent"))
            {
                w.Headers.Add(HttpRequestHeader.UserAgent, ProviderConfig["user-agent"]);
            }
            if (ProviderConfig.ContainsKey("cookie"))
            {
                w.Headers.Add(HttpRequestHeader.Cookie, ProviderConfig["cookie"]);
            }
            var handler = HttpClientFactory.GetHandlerInstance("");
            if (handler.UseProxy && handler.Proxy != null)
            {
                w.Proxy = handler.Proxy;
            }
            else
            {
                w.Proxy = WebRequest.GetSystemWebProxy();
            }

            return w;
        }

        public async Task<SearchResult[]> Search(SearchConditions c)
        {
            // The keyword becomes Traditional Chinese before the pattern replacement and URL
            // escaping.
            string keyword = ChineseConverter.ToTraditional(c.Keyword);
            keyword = Regex.Replace(keyword, "<keyword-pattern>", "<keyword-replacement>");
            string url = "https://m-api.acgnx.se/v2/search.json?keyword=" + Uri.EscapeDataString(keyword);
            var client = HttpClientFactory.GetHttpClient();
            client.DefaultRequestHeaders.Accept.TryParseAdd("application/json; charset=utf-8");
            var searchText = await client.GetStringAsync(url);
            var doc = new HtmlDocument();
            // The reply is loaded into an HtmlDocument so that XPath can select its list/data
            // elements.
            doc.LoadHtml(searchText);
            // The local function captures sortOrder and increments it once per node, so results
            // keep response order 0, 1, 2 and so on.
            int sortOrder = 0;
            var nodes = doc.DocumentNode.SelectNodes("//list/data");
            // SelectNodes gives null when nothing matches, and that case returns an empty array.
            var result = nodes?.Select(SelectFunc).ToArray();
            return result ?? Array.Empty<SearchResult>();

            SearchResult SelectFunc(HtmlNode aNode)
            {
                // The contenturl attribute and the magnet element are read without null checks,
                // while details and image are optional.
                var href = aNode.Attributes["contenturl"].Value;
                var title = aNode.SelectSingleNode(".//*[@id=\"magnet\"]").InnerText;
                var details = aNode.SelectSingleNode(".//details-placeholder")?.InnerText;
                var imageUrl = aNode.SelectSingleNode(".//image-placeholder")?.Attributes["image-placeholder"]?.Value;
                return new SearchResult
                {
                    Url = $"https://g.e-hentai.org/{href}",
                    Title = title,
                    Provider = this,
                    Details = details,
                    SortOrder = sortOrder++,
                    CommentCount = 0,
                    IsCollection = true,
                    ImageUrl = imageUrl
                };
            }
        }

        /// <summary>
        /// Instead of returning sub-results, this throws OpenBrowserException carrying the result's
        /// URL.
        /// </summary>
        public async Task<SearchResult[]> GetSubResults(SearchResult c)
        {
            throw new OpenBrowserException(c.Url);
        }

        public async Task<List<DmItem>> GetComments(string searchResultUrl)
        {

            // Group 1 is the serial number, so the URL should first pass CheckUrl.
            string realUrl = regex.Match(searchResultUrl).Groups[1].Value;
            var client = HttpClientFactory.GetHttpClient();
            client.DefaultRequestHeaders.Accept.TryParseAdd("application/json; charset=utf-8");
            var resp = await client.PostAsync("https://ani.gamer.com.tw/ajax/danmuGet.php",
                new FormUrlEncodedContent(new Dictionary<string, string> { { "sn", realUrl } }));
            var result = await resp.Content.ReadAsStringAsync();
            return await ParseInputString(result);
        }

        /// <summary>
        /// A JSON array is deserialised into GamerDanmakuItem. Each item that throws during
        /// conversion is skipped, and a failure of the whole parse is rethrown.
        /// </summary>
        public async Task<List<DmItem>> ParseInputString(string input)
        {
            try
            {
                GamerDanmakuItem[] gamerDanmakus = JsonConvert.DeserializeObject<GamerDanmakuItem[]>(input);
                List<DmItem> dmList = new List<DmItem>();
                foreach (var d in gamerDanmakus)
                {
                    try
                    {
                        (int r, int g, int b) = GetColorFromText(d.color);
                        // This loop body runs exactly once.
                        do
                        {
                            dmList.Add(new DmItem
                            {
                                ID = d.SerialNumber,
                                Time = d.time / 10.0f,
                                Message = d.text,
                                Color = r * 256 * 256 + g * 256 + b,
                                UserID = "Gamer:" + d.userid,
                                Mode = TextMode.Normal,
                                Size = d.size
                            });
                        } while (false);
                    }
                    catch
                    {
                    }
                }

                return dmList;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Strips any leading '#' and parses three two-digit hex pairs, ignoring characters after
        /// the sixth. For example, "#00FF7F" gives (0, 255, 127). Blank, short or non-hex input
        /// falls back to white (255, 255, 255).
        /// </summary>
        private static (int r, int g, int b) GetColorFromText(string input)
        {
            if (string.IsNullOrWhiteSpace(input)) return (255, 255, 255);
            try
            {
                input = input.TrimStart('#');
                int r = int.Parse(input.Substring(0, 2), NumberStyles.HexNumber);
                int g = int.Parse(input.Substring(2, 2), NumberStyles.HexNumber);
                int b = int.Parse(input.Substring(4, 2), NumberStyles.HexNumber);
                return (r, g, b);
            }
            catch
            {
                return (255, 255, 255);
            }
        }
    }


}
