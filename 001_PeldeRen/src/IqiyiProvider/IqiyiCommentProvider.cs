/*
 * Loads bullet comments for a video from the site's API. GetComments downloads the given page,
 * takes the first tvId number in it, reads the video's base info, and starts one download per 300
 * of play length. CommentLoadState holds the client, the ids, the info and a concurrent bag that
 * every page shares. Each PageRequest builds one page URL, inflates the zlib body and passes the
 * XML to ParseInputString, which turns bulletInfo elements into DmItem objects. Search is not
 * supported, and URLs are matched and hashed by the regex built in the constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Mime;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using HtmlAgilityPack;
using PeldeRen.ClientLibrary.Provider.Iqiyi;
using Zensatec.Provider;
using Torlatro.DmEngine;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Dynamic;

namespace IqiyiProvider
{
    [DisplayName("")]
    [Description("提供对爱奇艺网站的在线弹幕加载功能")]
    [Export(typeof(ICommentProvider))]
    internal class IqiyiCommentProvider : ICommentProvider
    {
        private readonly Regex urlRegex;
        private IHttpClientFactory httpClientFactory;
        private IReadOnlyDictionary<string, string> providerConfig;

        public int Version => 20220523;

        /// <summary>
        /// Returns "iqiyi#" plus the tvId group, so a playlist URL ending in ?tvId=123 gives
        /// iqiyi#123. A URL that does not match gives null.
        /// </summary>
        public string GetHash(string c)
        {
            Match i = urlRegex.Match(c);
            if (i != null)
            {
                if (i.Success)
                {
                    return "iqiyi#" + i.Groups["tvId"].Value;
                }
            }
            return null;
        }

        public bool CheckUrl(string c)
        {
            return urlRegex.IsMatch(c);
        }

        public string[] SupportUrls => new string[1] { "https://pcw-api.iqiyi.com/" };

        public string DisplayName => "爱奇艺";

        public IHttpClientFactory HttpClientFactory
        {
            get
            {
                return httpClientFactory;
            }
            set
            {
                httpClientFactory = value;
            }
        }

        public IReadOnlyDictionary<string, string> ProviderConfig
        {
            get
            {
                return providerConfig;
            }
            set
            {
                providerConfig = value;
            }
        }

        public Task<SearchResult[]> Search(SearchConditions c)
        {
            throw new NotSupportedException();
        }

        public Task<SearchResult[]> GetSubResults(SearchResult c)
        {
            throw new NotSupportedException();
        }

        public async Task<List<DmItem>> GetComments(string c)
        {
            var i = new CommentLoadState();
            i.provider = this;
            i.httpClient = HttpClientFactory.GetHttpClient();
            string p = await i.httpClient.GetStringAsync(c);
            i.videoUrl = Regex.Match(p, "(?<=tvId=)\\d+", RegexOptions.IgnoreCase).Value;
            // The numeric id is appended to the baseinfo endpoint. The JSON's PlayLength, albumId
            // and cid set the page count and fill the page URLs.
            i.tvInfo = JsonConvert.DeserializeObject<IqiyiTvInfo>((await i.httpClient.GetStringAsync("https://pcw-api.iqiyi.com/video/video/baseinfo/" + i.videoUrl)) ?? "");
            int plg = i.tvInfo.TvData.PlayLength;
            // Integer division plus one always asks for at least one page. PlayLength 1450 gives 4
            // + 1 = 5 pages, numbered 1 to 5, and 1500 gives 6.
            int num = plg / 300 + 1;
            i.comments = new ConcurrentBag<DmItem>();
            // All pages run at once, and results land in a ConcurrentBag, so the returned list is
            // in neither time nor page order.
            await Task.WhenAll(Enumerable.Range(1, num).Select(i.FetchPageAsync));
            return i.comments.ToList();
        }

        public Task<List<DmItem>> ParseInputString(string c)
        {
            List<DmItem> result = new List<DmItem>();
            c = this.ReplaceLowOrderAsciiCharacters(c);
            foreach (XElement comment in XDocument.Parse(c).XPathSelectElements("//bulletInfo"))
            {
                // A missing showTime or id falls back to 0, and a missing uid leaves UserID as
                // only the prefix.
                DmItem item = new DmItem
                {
                    Message = comment.Element("content")?.Value,
                    Time = Convert.ToSingle(comment.Element("showTime")?.Value ?? "0"),
                    ID = Convert.ToInt64(comment.Element("id")?.Value ?? "0"),
                    UserID = "iqiyi|" + comment.Element("userInfo")?.Element("uid")?.Value
                };
                // Timestamp reuses the comment id, so sorting by timestamp follows id order.
                item.Timestamp = item.ID;
                // Whole CDATA-marker sequences left in the text are removed, and items whose
                // message ends up blank are dropped below.
                item.Message = Regex.Replace(item.Message, "<!\\[CDATA\\[(.*?)]]>", string.Empty);
                if (!string.IsNullOrWhiteSpace(item.Message))
                {
                    result.Add(item);
                }
            }
            return Task.FromResult(result);
        }

        public IqiyiCommentProvider()
        {
            urlRegex = new Regex("^(?:https?://|www\\.)pcw-api\\.iqiyi\\.com/.*?(?:video/(?<tvId>.*?)/|playlist/(?<albumId>\\d+)\\?tvId=(?<tvId>\\d+))", RegexOptions.IgnoreCase);
        }

        private sealed class CommentLoadState
        {
            public string videoUrl;
            public IqiyiTvInfo tvInfo;
            public HttpClient httpClient;
            public IqiyiCommentProvider provider;
            public ConcurrentBag<DmItem> comments;

            /// <summary>
            /// Each page gets its own PageRequest, so concurrent tasks keep separate indexes while
            /// sharing this state. The task runs on the thread pool.
            /// </summary>
            internal Task FetchPageAsync(int pageIndex)
            {
                var request = new PageRequest();
                request.state = this;
                request.pageIndex = pageIndex;
                return Task.Run(new Func<Task>(request.FetchPageTask));
            }
        }

        private sealed class PageRequest
        {
            public int pageIndex;
            public CommentLoadState state;

            internal async Task FetchPageTask()
            {
                // The path uses the tvId's third- and fourth-last characters, then its last two,
                // so tvId 123456789 gives 67 and 89. This runs before the try, so a tvId shorter
                // than four characters throws out through Task.WhenAll.
                string m = state.videoUrl.Substring(state.videoUrl.Length - 4, 2);
                string p = state.videoUrl.Substring(state.videoUrl.Length - 2);
                // Next's upper bound is exclusive, so rn is a nine-digit number from 100000000 to
                // 999999998.
                int r = new Random().Next(100000000, 999999999);
                string url = string.Format("https://comments.iqiyi.example/bullet/{0}/{1}/{2}_{3}.z?rn={4}&tvid={5}&albumid={6}&categoryid={7}",
                    m, p, state.videoUrl, pageIndex, r, state.videoUrl, state.tvInfo.TvData.albumId, state.tvInfo.TvData.cid);
                try
                {
                    using (Stream stream = await state.httpClient.GetStreamAsync(url))
                    using (var inflater = new InflaterInputStream(stream))
                    using (var memory = new MemoryStream())
                    {
                        // The inflated body is copied in 100 KB chunks until Read returns 0, then
                        // decoded as UTF-8 in one piece.
                        byte[] buffer = new byte[102400];
                        int read;
                        while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            memory.Write(buffer, 0, read);
                        }
                        string xml = Encoding.UTF8.GetString(memory.ToArray());
                        foreach (DmItem item in await state.provider.ParseInputString(xml))
                        {
                            state.comments.Add(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed page is only logged, so comments from the other pages are still
                    // returned.
                    Console.WriteLine(string.Format("加载弹幕失败：{0}\r\n{1}", url, ex));
                }
            }
        }
    }
}
