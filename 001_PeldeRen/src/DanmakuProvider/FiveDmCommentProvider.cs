/*
 * Loads danmaku comments for 5dm video pages. CheckUrl and GetHash recognise a
 * 5dm.tv/video/<digits> link and turn it into a cache key. GetComments downloads the page to find
 * a cid, fetches the comment feed for that cid, and hands it to ParseInputString, which turns the
 * JSON rows into DmItem objects. Search and GetSubResults throw, so library searching is not
 * offered. HttpClientFactory must be set before GetComments is called.
 */
using System;
using Zensatec.Provider;
using Torlatro.DmEngine;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Net.Http;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace DanmakuProvider
{
    /// <summary>
    /// Exported through MEF as an ICommentProvider so the host can discover it by interface.
    /// </summary>
    [Export(typeof(ICommentProvider))]
    [DisplayName("5dm - 在线视频弹幕")]
    [Description("提供对5dm网站的在线弹幕加载功能")]
    class FiveDmCommentProvider : ICommentProvider
    {

        private readonly Regex urlRegex;
        public FiveDmCommentProvider()
        {
            urlRegex = new Regex(@"5dm\.tv/video/(?<id>\d+)", RegexOptions.IgnoreCase);
        }
        

        public int Version => 20210723;

        /// <summary>
        /// 从搜索字符串计算用于缓存的唯一值
        /// </summary>
        /// <param name="c">搜索字符串</param>
        /// <returns>搜索字符串对应的Hash值</returns>        
        public string GetHash(string c)
        {
            var result = urlRegex.Match(c);
            if (result.Success)
            {
                var id = result.Groups["id"].Value;
                var partition = "5dm.tv";
                if (result.Groups["p"].Success)
                {
                    partition = result.Groups["p"].Value;
                }

                // For example, a link containing 5dm.tv/video/1234 gives the key
                // _5dm_ep_1234_5dm.tv.
                return $"_5dm_ep_{id}_{partition}";
            }
            return null;
        }

        /// <summary>
        /// 检查搜索字符串是否能被这个搜索器解析
        /// </summary>
        /// <param name="c">搜索字符串</param>
        /// <returns>是否该解析器可解析该url</returns>
        public bool CheckUrl(string c)
        {
            return urlRegex.IsMatch(c);
        }

        public string[] SupportUrls => new[]
        {
            "利用5dm在线视频播放器发送的弹幕html页面链接（仅限网页搜索框抓取或插件传递）" };

        /// <summary>
        /// 返回信息的提供来源
        /// </summary>
        public string DisplayName => "5DM";


        /// <summary>
        /// 工厂方法，生成一HttpClient对象。
        /// </summary>
        public IHttpClientFactory HttpClientFactory { get; set; }

        /// <summary>
        /// 本解析器的配置文件
        /// </summary>
        public IReadOnlyDictionary<string, string> ProviderConfig { get; set; }

        /// <summary>
        /// 抓取番剧库时的搜索方法
        /// </summary>
        /// <param name="c">搜索条件</param>
        /// <returns>搜索结果</returns>
        public Task<SearchResult[]> Search(SearchConditions c)
        {
            // This provider handles only direct page links, so it has no search.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 抓取番剧库时的分集搜索方法
        /// </summary>
        /// <param name="c">搜索条件</param>
        /// <returns>搜索结果</returns>
        public Task<SearchResult[]> GetSubResults(SearchResult c)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 从视频网页中提取弹幕的方法主体
        /// </summary>
        /// <param name="searchResultUrl">视频网页链接</param>
        /// <returns></returns>

        public async Task<List<DmItem>> GetComments(string searchResultUrl)
        {
            var c = HttpClientFactory.GetHttpClient();

            // 播放页只包含从播放器ID，需要先查播放器ID对应的弹幕精灵cid
            var html = await c.GetStringAsync(searchResultUrl);
            // Takes the first cid=<digits> in the page, and group 1 holds the digits used in the
            // feed request.
            var match = Regex.Match(html, @"cid=(\d+)", RegexOptions.IgnoreCase);

            // 根据弹幕精灵cid下载弹幕
            var dmXmlUrl = $"http://api.5dm.tv//api/dm.asp?aid=1&cid={match.Groups[1].Value}-0-0&time=72000";
            var xmlstring = await c.GetStringAsync(dmXmlUrl);
            return await ParseInputString(xmlstring);
        }

        public async Task<List<DmItem>> ParseInputString(string input)
        {
            // This is the template for DeserializeAnonymousType: the input must be a JSON object
            // whose data property is an array of string arrays, one per comment.
            var parsedInput = new
            {
                data = new List<string[]>(0)
            };
            parsedInput = Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(input, parsedInput);

            var result = new List<DmItem>(0);
            if (parsedInput.data == null || parsedInput.data.Count == 0)
            {
                return result;
            }

            var date = DateTimeOffset.UtcNow;
            // IDs start at the current Unix time in milliseconds and rise by one for each row that
            // reaches the assignment, so a row that fails later still uses up a number.
            var id = date.ToUnixTimeMilliseconds();

            result = new List<DmItem>(parsedInput.data.Count);
            foreach (var tokens in parsedInput.data)
            {
                try
                {
                    // Rows with fewer than eight fields are skipped, although only fields 0, 1, 2,
                    // 4 and 5 are read.
                    if (tokens.Length < 8)
                    {
                        continue;
                    }

                    var dm = new DmItem();
                    dm.Time = float.Parse(tokens[0]);
                    dm.ID = id++;
                    // Mode code 4 pins the comment at the bottom, 5 pins it at the top, and any
                    // other value scrolls normally.
                    if (tokens[1] == "4")
                    {
                        dm.Mode = TextMode.Bottom;
                    }
                    else if (tokens[1] == "5")
                    {
                        dm.Mode = TextMode.Top;
                    }
                    else
                    {
                        dm.Mode = TextMode.Normal;
                    }

                    // The colour is hex with an optional leading #; for example, #FF0000 becomes
                    // 16711680.
                    dm.Color = Convert.ToInt32(tokens[2].TrimStart('#'), 16);
                    // A user field of f is recorded as From-5dm:guest.
                    dm.UserID = "From-5dm:" + (tokens[5] == "f" ? "guest" : tokens[5]);
                    dm.Message = tokens[4].Trim();

                    result.Add(dm);
                }
                catch
                {
                    // Any parse failure, such as a non-numeric time or a bad colour, drops only
                    // that row.
                    continue;
                }
            }

            return result;
        }
    }
}
