/*
 * Matches video page URLs, derives a cache key from the video id, and loads danmaku comments for
 * that page. GetComments fetches the raw comment pages through an HttpPageClient built on the
 * handler named "DmSource". It reads each page's data.result string and hands it to
 * ParseInputString, which parses that string as a second JSON document and maps each entry to a
 * DmItem. HttpClientFactory is dereferenced without a null check, so it must be assigned before
 * GetComments runs. Search and GetSubResults throw NotSupportedException.
 */
using Zensatec.Entity;
using Zensatec.Provider;
using Torlatro.DmEngine;
using Newtonsoft.Json.Linq;
using Scraping;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Youku.Comments
{
    [Export(typeof(ICommentProvider))]
    [Description("提供对优酷网站的在线弹幕加载功能")]
    [DisplayName("")]
    internal class YoukuCommentProvider : ICommentProvider
    {
        Regex Regex_Url;

        IHttpClientFactory _httpClientFactory;
        IReadOnlyDictionary<string, string> _providerConfig;

        public YoukuCommentProvider()
        {
            Regex_Url = new Regex(@"^(http|https)://v\.youku\.com/v_show/id_(?<VID>[0-9a-zA-Z=]+)", RegexOptions.IgnoreCase);
        }

        public int Version => 20230329;

        public string GetHash(string url)
        {
            Match m = Regex_Url.Match(url);
            // A non-matching URL gives null rather than a key.
            return m.Success ? "youku_" + m.Groups["VID"].Value : null;
        }

        public bool CheckUrl(string url)
        {
            return Regex_Url.IsMatch(url);
        }

        public string[] SupportUrls 
        {
            get
            {
                // This pattern needs only the first id character and captures nothing.
                return new string[] {@"^(http|https)://v\.youku\.com/v_show/id_[0-9a-zA-Z]"};
            }
        }
        public string DisplayName
        {
            get
            {
                return "优酷";
            }
        }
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
        public IReadOnlyDictionary<string, string> ProviderConfig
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

        public Task<SearchResult[]> Search(SearchConditions condition)
        {
            throw new NotSupportedException();
        }

        public Task<SearchResult[]> GetSubResults(SearchResult result)
        {
            throw new NotSupportedException();
        }

        public async Task<List<DmItem>> GetComments(string searchResultUrl)
        {
            List<DmItem> rst = new List<DmItem>();
            List<string> commentsJson;

            // The same name is used to register and then fetch the handler, so the two strings
            // must stay equal.
            HttpClientFactory.TryRegisterHandler("DmSource", HttpClientFactory.DefaultHandler);
            commentsJson = await new HttpPageClient(HttpClientFactory.GetHandlerInstance("DmSource")).GetCommentPagesAsync(searchResultUrl);

            foreach (string json in commentsJson)
            {
                // A page without data or data.result becomes an empty string, which
                // ParseInputString turns into an empty list, so that page adds nothing.
                JToken root = (JObject.Parse(json))["data"];
                var result = root == null ? null : root["result"];
                string beginContent = (result == null ? null : result.Value<string>()) ?? string.Empty;
                rst.AddRange(await ParseInputString(beginContent));
            }
            return rst.ToList();
        }

        public async Task<List<DmItem>> ParseInputString(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                List<DmItem> list = new List<DmItem>(0);
                return list;
            }

            // The nested document is read with no null checks, so a missing data or result key
            // throws.
            JToken root = JObject.Parse(input)["data"]["result"];
            List<DmItem> rst = new List<DmItem>();
            foreach (JToken jt in root)
            {
                // playat is in milliseconds; 83500 becomes 83.5 seconds.
                rst.Add(new DmItem()
                {
                    Time = (float)TimeSpan.FromMilliseconds(jt["playat"].Value<long>()).TotalSeconds,
                    Message = jt["content"].Value<string>(),
                    UserID = "Youku_" + jt["uid"].Value<string>(),
                    ID = jt["propertyid"].Value<long>(),
                    Timestamp = jt["ctime"].Value<long>()
                });
            }
            return rst;
        }
    }
}
