/*
 * Implements a comment provider for one video site and exports it through MEF as ICommentProvider.
 * Search scrapes the site's search page into SearchResult items. GetSubResults asks the site's API
 * for the parts of one result, and each part gets a URL ending in "p" plus a 1-based number.
 * GetHash and GetComments read the video number and that part number back out of such a URL.
 * GetComments downloads the part's comment XML and passes it to ParseInputString, which turns each
 * d element into a DmItem; the host must set HttpClientFactory before any network call.
 */
using System;
using System.Net.Http;
using Zensatec.Provider;
using Torlatro.DmEngine;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.Xml;
using System.Linq;
using System.Threading.Tasks;
using HtmlAgilityPack;

namespace PeldeRen.ClientLibrary.Provider.Tucao
{
    /// <summary>
    /// 提供对tucao网弹幕的解析
    /// </summary>
    [DisplayName("")]
    [Export(typeof(ICommentProvider))]
    [Description("提供对tucao网的弹幕解析服务。")]

    public class TucaoProvider : ICommentProvider
    {
        /// <summary>
        /// 获取此提供器的ToString()字符串。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Hosts that show the provider as text see its display name.
            return DisplayName;
        }


        #region ICommentProvider 成员

        /// <summary>
        /// 返回版本号。
        /// </summary>
        /// <returns></returns>
        public int Version => 20230407;

        /// <summary>
        /// 返回一个cid的hash值。此值可用于查找相同cid的提供器。
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string GetHash(string url)
        {
            // Finds the first run of digits that follows a non-digit or a word boundary, with an
            // optional "p" or "/p" and part number after it; the match must end at a non-digit or
            // at the end of the string.
            var vRegex = Regex.Match(url, @"(?:\b|\D)(\d+)(?:/?p(?<seq>\d+))?(?:\D|$)", RegexOptions.IgnoreCase);
            if (!vRegex.Success)
                return null;
            // Example: "tucao:c12345p2" matches at the "c", which gives vid 12345 and seq 2.
            string vid = vRegex.Groups[1].Value;
            // The part number is stored 0-based: p2 becomes 1, no part gives 0, and p0 gives -1.
            int vSeq;
            if (vRegex.Groups["seq"].Success)
                vSeq = int.Parse(vRegex.Groups["seq"].Value) - 1;
            else
                vSeq = 0;
            // The example above yields "tucao:12345p1". The "c" is dropped, so the hash depends
            // only on the digits.
            return "tucao:" + vid + "p" + vSeq.ToString();
        }

        /// <summary>
        /// 检查cid是否被此提供器支持。
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool CheckUrl(String url)
        {
            // The pattern is not anchored at the start, so text before "tucao:" is allowed. After
            // it comes "c" and digits, or two word characters and digits, then "p" and digits at
            // the end. Both "tucao:c12345p0" and "tucao:12345p0" pass, the second with "12" as the
            // two word characters.
            return Regex.IsMatch(url, @"tucao:(c(?<vid>\d+)|\w\w(?<vid>\d+))p\d+$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 返回此提供器支持的cid列表
        /// </summary>
        public string[] SupportUrls => new string[] { "tucao:(c(?<vid>\\d+)|\\w\\w(?<vid>\\d+))p\\d+" };
        /// <summary>
        /// 获取此提供器的显示用名称。
        /// </summary>
        public string DisplayName => "成为一只团子";

        /// <summary>
        /// 由宿主程序负责提供HttpClientFactory
        /// </summary>
        public IHttpClientFactory HttpClientFactory { get; set; }

        /// <summary>
        /// 由宿主程序负责提供提供器配置
        /// </summary>
        public IReadOnlyDictionary<string, string> ProviderConfig { get; set; }

        /// <summary>
        /// 根据一个SearchConditions进行搜索。
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public async Task<SearchResult[]> Search(SearchConditions condition)
        {
            // 进行URL请求并获取响应内容
            var httpClient = HttpClientFactory.GetHttpClient();
            // After five seconds the request is abandoned, HttpClient throws, and the search task
            // faults.
            httpClient.Timeout = TimeSpan.FromSeconds(5);
            // EscapeDataString percent-encodes the keyword, so spaces, ampersands and non-ASCII
            // text stay inside the keyword parameter.
            string searchUrl = "https://www.tucao.tv/index.php?m=search&c=index&a=init&keyword=" + Uri.EscapeDataString(condition.Keyword);
            var htmlContent = await httpClient.GetStringAsync(searchUrl);

            // 解析内容
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(htmlContent);

            // Each li under the searchresult div's ul is one result item.
            var searchResults = document.DocumentNode.SelectNodes("//div[@class='searchresult']/ul/li");

            // The lambda captures this counter and increments it per item, so SortOrder follows
            // page order 1, 2, 3. ToArray runs the lambda once per item.
            int count = 1;

            // A page without result items gives no node list and no results.
            var resultArray = searchResults?.Select(
                (node) => {
                    string imageUrl;
                    string url;
                    string title;

                    // Parse Image
                    HtmlNode firstDiv = node.SelectSingleNode("div[@class='lazyload']");
                    // If any step of the lazyload div, img, data-original chain is missing, the
                    // image URL is left empty and nothing throws.
                    HtmlNode img = firstDiv?.SelectSingleNode("img");
                    HtmlAttribute srcAttribute = img?.Attributes["data-original"];
                    string imageUrlTemp = srcAttribute?.Value;
                    if (imageUrlTemp == null)
                    {
                        imageUrlTemp = string.Empty;
                    }
                    imageUrl = imageUrlTemp;

                    // Parse Link and Title
                    HtmlNode secondDiv = node.SelectSingleNode("div[@class='title']");
                    // Unlike the image, the title div and its anchor are required. An item without
                    // them throws NullReferenceException and fails the whole search.
                    HtmlNode a = secondDiv.SelectSingleNode("a");
                    url = a.Attributes["href"]?.Value;
                    if (url == null)
                    {
                        url = string.Empty;
                    }
                    title = a.InnerText;

                    // Parse subtitle
                    HtmlNode subtitle = secondDiv.SelectSingleNode("p");
                    // If the title div has no p element, Details is an empty string.
                    string details = (subtitle == null) ? null : subtitle.InnerText;
                    if (details == null)
                    {
                        details = string.Empty;
                    }

                    return new SearchResult
                    {
                        Url = url,
                        Title = title,
                        Details = details,
                        Provider = this,
                        SortOrder = count++,
                        IsCollection = false,
                        CommentCount = 0,
                        ImageUrl = imageUrl,
                    };
                }
                ).ToArray();

            // Callers get an empty array, never null.
            return resultArray ?? Array.Empty<SearchResult>();
        }

        /// <summary>
        /// 获取一个SearchResult的子SearchResult。用于对搜索结果进行二级搜索。
        /// </summary>
        /// <param name="collectionResult"></param>
        /// <returns></returns>
        public async Task<SearchResult[]> GetSubResults(SearchResult collectionResult)
        {
            // Takes the last run of digits in the URL, because the lookahead forbids any digit
            // after it; "/play/h12345/" gives "12345". A URL with no digits gives an empty id.
            var vRegex = Regex.Match(collectionResult.Url, @"\d+(?!.*\d)");
            string vid = vRegex.Value;

            var httpClient = HttpClientFactory.GetHttpClient();
            // The reply is XML, and XDocument.Parse throws on anything else.
            var result = await httpClient.GetStringAsync("http://api.tucao.tv/api/playurl?key=tuctv.json.api_play.2013&hd=&typeid=&id=" + vid);

            int searchResultID = 1;
            // Each item under /videoinfo/result becomes one part, and its text is shown in the
            // title. The URL suffix starts at p1, which GetHash and GetComments turn into part 0.
            return XDocument.Parse(result).XPathSelectElements("/videoinfo/result/item")
                .Select(x => new SearchResult
                {
                    Title = "解析 - " + x.Value + " - " + collectionResult.Title,
                    Url = collectionResult.Url + "p" + searchResultID++,
                    Provider = this,
                    IsCollection = false
                }).ToArray();
        }

        /// <summary>
        /// 根据cid获取结果列表。
        /// </summary>
        /// <param name="searchResultUrl"></param>
        /// <returns></returns>
        public async Task<List<DmItem>> GetComments(String searchResultUrl)
        {
            // Uses the same pattern as GetHash, but does not check the match. Without digits, vid
            // is empty and the Substring call below throws ArgumentOutOfRangeException.
            var vRegex = Regex.Match(searchResultUrl, @"(?:\b|\D)(\d+)(?:/?p(?<seq>\d+))?(?:\D|$)", RegexOptions.IgnoreCase);
            string vid = vRegex.Groups[1].Value;

            var httpClient = HttpClientFactory.GetHttpClient();

            // Takes the first two digits of the video number, e.g. "12" for 12345. A one-digit
            // number also throws here.
            string vSubid = vid.Substring(0, 2);
            int vSeq;
            if (vRegex.Groups["seq"].Success)
                vSeq = int.Parse(vRegex.Groups["seq"].Value) - 1;
            else
                vSeq = 0;

            // Placeholders 0 to 3 take the app key, vSubid, vid and vSeq in that order, so "time"
            // carries the video number and "_rd" the 0-based part.
            string url = string.Format("http://api.tucao.tv/api/playurl_n?appkey={0}&id={1}&platform=wap&client=Android-HD-tudou&time={2}&_rd={3}", "5yNy9p3T", vSubid, vid, vSeq, new Random().Next(100, 999));
            var result = await httpClient.GetStringAsync(url);

            // The reply goes through the same parsing path as any other comment XML string.
            return await ParseInputString(result);
        }

        /// <summary>
        /// 解析xml字符串到CommentItem列表。
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<List<DmItem>> ParseInputString(string input)
        {
            var list = new List<DmItem>();

            XmlDocument xml = new XmlDocument();
            // With no resolver set, LoadXml does not load external DTDs or entities that the input
            // refers to.
            xml.XmlResolver = null;
            // Both rewrites run on the raw text before LoadXml. LoadXml throws XmlException if the
            // result is still not well-formed.
            input = this.ReplaceLowOrderAsciiCharacters(input);
            input = ConvertCommentFormat(input);
            xml.LoadXml(input);

            // The root element must be named "i"; otherwise SelectSingleNode returns null and this
            // line throws.
            XmlNodeList nodeList = xml.SelectSingleNode("i").ChildNodes;
            // IDs start from the current Unix time in seconds. In document order, the first item
            // gets that value plus 3, the next plus 6, and so on.
            long ID = DateTimeOffset.Now.ToUnixTimeSeconds();
            foreach (XmlNode xNode in nodeList)
            {
                // Text, whitespace and any element other than d (in either letter case) are
                // skipped.
                if (xNode.Name.Equals("d", StringComparison.CurrentCultureIgnoreCase))
                {

                    // p holds time, mode, size, colour and timestamp, e.g. "12.5,5,25,16777215,0".
                    // With fewer than five fields this throws IndexOutOfRangeException and ends
                    // the whole parse.
                    String[] p = (xNode as XmlElement).GetAttribute("p").Split(',');
                    var item = new DmItem
                    {
                        Time = float.Parse(p[0], System.Globalization.CultureInfo.InvariantCulture)
                    };

                    int mode = int.Parse(p[1]);
                    // In the example, mode 5 gives Top. Mode 4 gives Bottom, and every other mode,
                    // such as 1, gives Normal.
                    item.Mode = mode switch
                    {
                        5 => TextMode.Top,
                        4 => TextMode.Bottom,
                        _ => TextMode.Normal,
                    };

                    item.Size = int.Parse(p[2]);

                    item.Color = int.Parse(p[3]);
                    item.Timestamp = int.Parse(p[4]);

                    item.Pool = 0;
                    // Built from the time: 12.5 gives "F12.5", and a tiny time printed as "1E-05"
                    // becomes "F1-05".
                    item.UserID = "F" + item.Time.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace("E", "");
                    // Adds 3 to the shared counter first, then stores the new value in the item.
                    item.ID = ID += 3;
                    // InnerText is the comment text with any markup stripped.
                    item.Message = (xNode as XmlElement).InnerText;
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// \d+ backtracks to leave at least one character for the second group. So &lt;d
        /// p="12345"&gt;hi&lt;/d&gt; becomes &lt;d p="1234,1,18,5,0"&gt;hi&lt;/d&gt;, which is time
        /// 1234 and colour 5.
        /// </summary>
        private string ConvertCommentFormat(string input)
        {
            // Rewrites the short form <d p="..."> into the five-field form that ParseInputString
            // splits on commas. The leading digits become the time field. The rest of p becomes
            // the colour field, with mode 1, size 18 and timestamp 0 filled in. An element with
            // a comma or whitespace in p, or whitespace in its text, does not match and is left
            // unchanged.
            return Regex.Replace(input, @"<d p=""(\d+)([^\s,]+)"">(\S+)</d>", @"<d p=""$1,1,18,$2,0"">$3</d>");
        }
        #endregion
    }
}
