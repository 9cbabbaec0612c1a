/*
 * Sends and fetches danmaku-style comments for an episode over HTTP, picking one of two configured
 * URL templates by whether the episode id parses as a number. SendComment posts one item and
 * writes the server-assigned id back into that same item. GetComments checks network availability,
 * downloads comments from a timestamp onward and passes the body to ParseInputString, which
 * converts each entry to a DmItem. TranslateMode and ModeTrans map 4 and 5 in opposite directions
 * and send every other value to a default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using App.Serialization;
using Zensatec.Entity.ServiceEntity;
using JsonHttpExtensions;
using PeldeRen.ClientLibrary.Properties;
using PeldeRen.ClientLibrary.Service;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.DmEngine;
using UrlExtensions;

namespace CommentClient
{
    internal class CommentService : ICommentService
    {
        public async Task<DmItem> SendComment(MatchResult match, DmItem dmItem, int userId, int token)
        {
            // A null match returns null before any request; dmItem itself is not checked.
            if (match == null) return null;
            // Ids that fit an int use SendCommentUrl with the parsed number. Anything else, such
            // as "ab12" or a value above int.MaxValue, takes the second branch.
            if (int.TryParse(match.EpisodeId, out int id))
            {
                var sendCorrplayUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("SendCommentUrl")).Replace("{id}", id.ToString());
                var dmBody = new SendCommentItem()
                {
                    Color = dmItem.Color,
                    Message = dmItem.Message,
                    Mode = TranslateMode(dmItem.Mode),
                    Pool = dmItem.Pool,
                    Time = dmItem.Time,
                    Timestamp = Convert.ToInt64(dmItem.Timestamp),
                    UId = userId.ToString(CultureInfo.InvariantCulture),
                    Token = token
                };
                var client = HttpClientFactory.Default.GetHttpClient();
                var response = await HttpClientJsonExtensions.PostJsonAsync(client, sendCorrplayUrl, dmBody);
                var resData = await response.Content.ReadAsAsync<SendCommentResponse>();
                // The returned CommentId overwrites the caller's dmItem.ID, and that same instance
                // is what the method returns.
                dmItem.ID = resData.CommentId;
            }
            else
            {
                // The raw episode id string and the match's own token are substituted here. The
                // separate token argument still goes only into the body.
                var sendGenericUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("SendCommentUrl2")).Replace("{id}", match.EpisodeId).Replace("{token}", match.Token);
                
                var dmBody = new SendCommentItem()
                {
                    Color = dmItem.Color,
                    Message = dmItem.Message,
                    Mode = TranslateMode(dmItem.Mode),
                    Pool = dmItem.Pool,
                    Time = dmItem.Time,
                    Timestamp = Convert.ToInt64(dmItem.Timestamp),
                    UId = userId.ToString(CultureInfo.InvariantCulture),
                    Token = token
                };
                var client = HttpClientFactory.Default.GetHttpClient();
                var response = await client.PostAsJsonAsync(sendGenericUrl, dmBody);
                var resData = await response.Content.ReadAsAsync<SendCommentResponse>();
                dmItem.ID = resData.CommentId;
            }

            return dmItem;
        }

        /// <summary>
        /// Bottom becomes 4 and Top becomes 5. Every other mode, Normal included, is sent as 1.
        /// </summary>
        private static int TranslateMode(TextMode mode)
        {
            switch (mode)
            {
                case TextMode.Bottom:
                    return 4;
                case TextMode.Top:
                    return 5;
                default:
                    return 1;
            }
        }


        public async Task<List<DmItem>> GetComments(string episodeId, long from = 0)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                throw new System.Net.WebException("无当前可用的网络连接");

            string url = null;

            // The numeric check only chooses the template. Both templates receive the original
            // episodeId string, not the parsed id.
            if (long.TryParse(episodeId, out long id))
            {
                // With from = 0 the timestamp placeholder becomes "0".
                url = UrlExtensions2.ToServiceUrl(Settings.GetSetting("GetCorrplayDanmakuUrl")).Replace("{id}", episodeId).Replace("{timestamp}", from.ToString());
            }
            else
            {
                url = UrlExtensions2.ToServiceUrl(Settings.GetSetting("GetGenericDanmakuUrl")).Replace("{id}", episodeId).Replace("{timestamp}", from.ToString());
            }

            var client = HttpClientFactory.Default.GetHttpClient();

            var json = await client.GetStringAsync(url, headers: new Dictionary<string, string>()
            {
                {"Accept", "application/json, text/javascript, */*; q=0.01"},
                {"Content-Type", "application/json"}
            });
            return await ParseInputString(json);
        }

        public Task<List<DmItem>> ParseInputString(string json)
        {
            // The body is read through XmlConverter<CommentResponse>. A response with no Comments
            // list yields an empty list instead of failing on the LINQ below.
            var jsonResult = new XmlConverter<CommentResponse>().DeserializeFromString(json);
            if (jsonResult.Comments == null)
            {
                return Task.FromResult(new List<DmItem>());
            }
            // This is the inverse of TranslateMode: 4 becomes Bottom, 5 becomes Top, and any other
            // code, including 1, becomes Normal.
            TextMode ModeTrans(int mode)
            {
                switch (mode)
                {
                    case 4:
                        return TextMode.Bottom;
                    case 5:
                        return TextMode.Top;
                    default:
                        return TextMode.Normal;
                }

            }

            // Entries whose message is null, empty or only whitespace are dropped. Every item gets
            // a fixed Size of 25, and Time is converted to float. The work is synchronous, so the
            // task is already completed when returned.
            return Task.FromResult(jsonResult.Comments
                .Where(danmaku => !string.IsNullOrWhiteSpace(danmaku.Message))
                .Select(danmaku => new DmItem
                {
                    Color = danmaku.Color,
                    ID = danmaku.CId,
                    Message = danmaku.Message,
                    Mode = ModeTrans(danmaku.Mode),
                    Pool = danmaku.Pool,
                    Size = 25,
                    Time = Convert.ToSingle(danmaku.Time),
                    Timestamp = danmaku.Timestamp,
                    UserID = danmaku.UId
                })
                .ToList());
        }
    }
}
