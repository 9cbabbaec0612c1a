/*
 * Loads danmaku comments from the Bahamut anime site for a host that finds this provider through
 * its MEF export. Search turns a keyword into Traditional Chinese, scrapes the site's search page
 * and returns collection results. GetSubResults expands a collection into episode results, or into
 * a single video. GetComments posts an episode's sn to the danmaku endpoint and turns the JSON
 * reply into DmItem values. One sn regex drives URL checks, hashing and sn extraction, and
 * HttpClientFactory must be set before any network method runs.
 */
using Zensatec.Provider;
using PeldeRen.ClientLibrary.Provider.Gamer;
using Torlatro.DmEngine;
using Microsoft.International.Converters.TraditionalChineseToSimplifiedConverter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace BahamutDanmaku
{
    [DisplayName("巴哈姆特动画疯")]
    [Description("提供对巴哈姆特动画疯网站的在线弹幕加载功能")]
    [Export(typeof(ICommentProvider))]
    class BahamutCommentProvider : ICommentProvider
    {
        /// <summary>
        /// Captures the numeric sn from a URL containing animeVideo.php?sn=, so
        /// ".../animeVideo.php?sn=12345" yields sn "12345"; the unescaped dot matches any
        /// character.
        /// </summary>
        readonly Regex r_AnimeSN = new Regex(@"animeVideo.php\?sn=(?<sn>\d+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// My internal provider version
        /// </summary>
        public int Version { get { return 20190706; } }
        /// <summary>
        /// Builds a key from the sn, so the URL above gives "GamerSN-12345"; a URL with no sn gives
        /// null.
        /// </summary>
        public string GetHash(string url)
        {
            var match = r_AnimeSN.Match(url);
            if (match.Success)
                return "GamerSN-" + match.Groups["sn"].Value;
            else
                return null;
        }

        /// <summary>
        /// Returns whether the URL provided is supported by the provider
        /// </summary>
        /// <param name="url">URL to check</param>
        /// <returns>Whether this provider supports the provided URL</returns>
        public bool CheckUrl(string url)
        {
            // IsMatch accepts the pattern anywhere in the string, not only on the site's host.
            return r_AnimeSN.IsMatch(url);
        }
        public string[] SupportUrls { get { return new string[] { "ani.gamer.com.tw/animeVideo.php?sn={number}" }; } }

        public string DisplayName { get { return "巴哈姆特动画疯"; } }

        public IHttpClientFactory HttpClientFactory { get; set; }

        /// <summary>
        /// Search using specific search conditions
        /// </summary>
        /// <param name="condition">Search conditions</param>
        /// <returns>Search results</returns>
        public async Task<SearchResult[]> Search(SearchConditions condition)
        {
            var client = HttpClientFactory.GetHttpClient();
            // The keyword is converted from Simplified to Traditional Chinese first, then each
            // whitespace run becomes "+", so "a  b" becomes "a+b" and is escaped to "a%2Bb".
            var keyword = ChineseConverter.Convert(condition.Keyword, ChineseConversionDirection.SimplifiedToTraditional);
            keyword = Regex.Replace(keyword, @"\s+", "+");
            var url = @"https://ani.gamer.com.tw/search.php?kw=" + Uri.EscapeDataString(keyword);
            var sr = await client.GetStringAsync(url);
            // The greedy outer match keeps everything from the first "flex-item-block" to the last
            // pagination marker, and the inner pattern takes href, name and score from each
            // anchor; if the outer match fails, its Value is empty and no results come back.
            var matches = Regex.Matches(Regex.Match(sr, @"flex-item-block"">[\s\S]*class=""pagination""", RegexOptions.IgnoreCase | RegexOptions.Singleline).Value,
                @"<a href=""(animeVideo.php\?sn=\d+)"">[\s\S]*?anime_name"">(.+?)</p>[\s\S]*?anime_score"">(.+?)</span>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            List<SearchResult> results = new List<SearchResult>(matches.Count);
            // Keeps the site's order, numbering results 0, 1, 2 and so on.
            int sortOrder = 0;
            foreach (var matche in matches.OfType<Match>())
            {
                var content = matche.Value;
                var href = matche.Groups[1].Value;
                var title = matche.Groups[2].Value;
                // The first img src inside the matched anchor becomes the result's image URL.
                var score = Regex.Match(content, @"<img[^>]*?src=""([^""]+)""", RegexOptions.IgnoreCase).Groups[1].Value;
                // Each hit is a collection, so the host asks GetSubResults for its episodes; the
                // comment count is unknown here and set to 0.
                results.Add(new SearchResult
                {
                    Url = "https://ani.gamer.com.tw/" + href,
                    Title = title,
                    Provider = this,
                    Details = string.Empty,
                    SortOrder = sortOrder++,
                    CommentCount = 0,
                    IsCollection = true,
                    ImageUrl = score
                });
            }

            return results.ToArray();
        }
        /// <summary>
        /// Get search result children (including collection and items)
        /// </summary>
        /// <param name="collectionResult">Collection</param>
        /// <returns>Search results</returns>
        public async Task<SearchResult[]> GetSubResults(SearchResult collectionResult)
        {
            var client = HttpClientFactory.GetHttpClient();
            var sr = await client.GetStringAsync(collectionResult.Url);
            // The episode list sits in an inline script after the animefun assignment, and the
            // lazy match ends at the first "{" after it.
            var matcheGamer = Regex.Match(sr, @"var animefun = animefunData.animefun;[\s\S]*?\{", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (matcheGamer.Success)
            {
                return Regex.Matches(matcheGamer.Value, @"anime = \{[\s\S]*?\}", RegexOptions.IgnoreCase)
                    .OfType<Match>()
                    .Select(CreateEpisodeResult)
                    .ToArray();
            }
            // Without that script the page counts as one video: the passed-in result is changed in
            // place, its Url set to the first animeVideo.php?sn= fragment in the page, or empty if
            // there is none.
            collectionResult.Url = r_AnimeSN.Match(sr).Value;
            collectionResult.IsCollection = false;
            return new SearchResult[] { collectionResult };
        }

        /// <summary>
        /// Maps one matched block to a leaf result whose URL is the video page plus the "sn" group.
        /// </summary>
        private SearchResult CreateEpisodeResult(Match match)
        {
            return new SearchResult
            {
                Title = match.Groups["title"].Value,
                Url = "https://ani.gamer.com.tw/animeVideo.php?sn=" + match.Groups["sn"].Value,
                Provider = this,
                IsCollection = false
            };
        }

        /// <summary>
        /// Get certain comments of certain url
        /// </summary>
        /// <param name="searchResultUrl">Url</param>
        /// <returns>Comments</returns>
        public async Task<List<DmItem>> GetComments(string searchResultUrl)
        {
            var client = HttpClientFactory.GetHttpClient();
            // Only the sn is posted; if the URL has no sn, an empty string is sent.
            var data = r_AnimeSN.Match(searchResultUrl).Groups["sn"].Value;
            var sn = @"https://ani.gamer.com.tw/ajax/danmuGet.php";
            var fc = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                {"sn", data }
            });
            // The body is read whatever the HTTP status is.
            var response = await client.PostAsync(sn, fc);
            var jsonString = await response.Content.ReadAsStringAsync();
            var danmaku = await ParseInputString(jsonString);
            return danmaku;
        }
        /// <summary>
        /// Get comments based on content
        /// </summary>
        /// <param name="input">String to parse</param>
        /// <returns>List of barrage</returns>
        public async Task<List<DmItem>> ParseInputString(string input)
        {
            var items = JsonConvert.DeserializeObject<GamerDanmakuItem[]>(input);
            var returnValue = new List<DmItem>();
            foreach (var item in items)
            {
                try
                {
                    // Site times are in tenths of a second, so 125 becomes 12.5; each comment
                    // scrolls, and user IDs get a "Gamer" prefix.
                    returnValue.Add(new DmItem
                    {
                        ID = item.sn,
                        Time = item.time / 10f,
                        Message = item.text,
                        UserID = "Gamer" + item.userid,
                        Mode = TextMode.Rolling,
                        Size = item.size
                    });
                }
                catch { }

            }
            return returnValue;
        }
    }
}
