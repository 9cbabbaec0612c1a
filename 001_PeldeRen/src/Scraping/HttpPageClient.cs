/*
 * Fetches result pages from a remote site through one shared HttpClient, sending signed JSON form
 * posts. GetFansubSub(url) takes a numeric id from the list URL and asks an auth endpoint for a
 * token and a number. It then posts once per page index and collects each raw response body.
 * Before each post it reads two cookies from the handler, loading the site's root page to refresh
 * them if needed. The post body and headers are signed with MD5 hex digests.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Scraping
{
    /// <summary>
    /// 动漫花园网站客户端
    /// https://share.dmhy.org
    /// </summary>
    internal class HttpPageClient
    {
        /// <summary>
        /// The handler is kept so GetSignedData() can read its CookieContainer, where cookies set
        /// by responses to _httpClient are stored.
        /// </summary>
        private readonly HttpClientHandler _httpHandler;
        private readonly HttpClient _httpClient;

        public HttpPageClient(HttpClientHandler handler)
        {
            _httpHandler = handler;
            _httpClient = new HttpClient(handler);
        }

        public string UserAgent
        {
            get => _httpClient.DefaultRequestHeaders.UserAgent.ToString();
            set
            {
                // ParseAdd appends to the existing values, so setting this twice leaves both
                // entries in the header.
                _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(value);
            }
        }

        /// <summary>
        /// Returns the digits after team_id, falling back to sort_id; "/topics/list/sort_id/2"
        /// gives "2", and a URL matching neither gives an empty string, which callers treat as
        /// having no id.
        /// </summary>
        private static string ExtractVid(string url)
        {
            var match_VID = Regex.Match(url, @"/topics/list/team_id/(\d+)");

            if (match_VID == null || !match_VID.Success)
            {
                match_VID = Regex.Match(url, @"/topics/list/sort_id/(\d+)");
            }

            if (match_VID == null || !match_VID.Success)
            {
                return string.Empty;
            }

            return match_VID.Groups[1].Value;
        }

        public async Task<List<string>> GetFansubSub(string url)
        {
            // The token in the middle is dropped here; each page request reads its own token from
            // cookies instead.
            var (vid, _, total) = await GetSignedData(url);

            // An empty vid means the URL had no id or the auth reply lacked fields, so nothing is
            // posted.
            if (string.IsNullOrEmpty(vid))
            {
                return new List<string>(0);
            }

            // With total 130 this gives 130/60+1 = 3, and the loop then runs i = 0 to 3, four
            // requests.
            var totalOffset = (total / 60) + 1;
            var subgroup = new List<string>();

            for (var i = 0; i < totalOffset + 1; i++)
            {
                // Pages are awaited one after another, so the list keeps page order; one failing
                // request throws and discards the pages already read.
                var title = await this.GetFansubSub(vid, i);
                subgroup.Add(title);
            }

            return subgroup;
        }

        /// <summary>
        /// Youku's comment fetch, called by YoukuCommentProvider.GetComments. The tree names no
        /// Youku comment address, so it ends on an error that the caller of GetComments logs.
        /// </summary>
        public Task<List<string>> GetCommentPagesAsync(string url)
        {
            throw new NotSupportedException("No Youku comment address is known: " + url);
        }

        /// <summary>
        /// Builds the payload, then adds its base64 JSON as "dmk" and a salted hash of that, so the
        /// final body carries the original fields plus both derived ones.
        /// </summary>
        private async Task<string> GetFansubSub(string vid, int mat)
        {
            var dmk = new Dictionary<string, object>()
            {
                { "a",10004 },
                { "b","YOUR_APP_ID"},
                { "c",mat },
                { "d",1 },
                { "e",0 },
                { "h","YOUR_APP_SECRET" },
                { "j" ,1 },
                { nameof(vid), vid },
            };

            // This first serialization covers only the fields above; the body sent is serialized
            // again after "dmk" and the hash are added.
            var json = JsonConvert.SerializeObject(dmk);

            var strVel = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            dmk["dmk"] = strVel;
            dmk["x-dmhy-sig"] = HashWithSalt(strVel);

            // The token is the dmk1 cookie value, null when that cookie is still absent after
            // reloading the root page.
            var (token, _) = await GetSignedData();

            if (token == null)
            {
                throw new Exception("wrong uri input");
            }

            // The same millisecond time string goes into a header and into the signature, so the
            // two must match.
            var current = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString();

            json = JsonConvert.SerializeObject(dmk);

            // The signature takes the first 32 characters of the token, so Substring throws if the
            // token is shorter.
            var headers = new Dictionary<string, string>
            {
                {"accept", "application/json, text/plain, */*"},
                {"x-dmhy-token", "YOUR_SIGN_KEY"},
                {"x-dmhy-time", current },
                {"x-dmhy-sig", ComputeSignature(token.Substring(0, 32), current, "YOUR_SIGN_KEY", json) },
                {"origin", "https://share.dmhy.org"},
                {"x-dmhy-version", "2019071601"},
                {"j", "XMLHttpRequest" },
                {"sec-fetch-dest", "empty" },
                {"sec-fetch-mode", "cors" },
                {"sec-fetch-site", "same-origin" }
            };

            var url = "https://share.dmhy.org/sem/sub";

            using var request = new HttpRequestMessage(HttpMethod.Post, url);
            foreach (var header in headers)
            {
                // Non-standard names are added without parsing; a header that is rejected anyway
                // is skipped silently.
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            request.Headers.Referrer = new Uri("https://share.dmhy.org/sem/sub?tid=20170035");

            // The body is "data=" followed by raw JSON, not URL-encoded, under a form content
            // type.
            request.Content = new StringContent("data=" + json);
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");

            using var message = await _httpClient.SendAsync(request);

            // The body is returned whatever the status code, so error pages also come back as
            // strings.
            return await message.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Returns (id, token, number), or empty strings and 0 when there is no id, the JSON is
        /// null or a field is null.
        /// </summary>
        private async Task<(string, string, int)> GetSignedData(string url)
        {
            var pathHashed = ExtractVid(url);

            if (string.IsNullOrEmpty(pathHashed))
            {
                return (string.Empty, string.Empty, 0);
            }

            var requestUrl = string.Format("https://ipv4.globalptt.com/sendauth.php?path={0}", pathHashed);

            var jsonString = await _httpClient.GetStringAsync(requestUrl);

            var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonString);

            if (json == null)
            {
                return (string.Empty, string.Empty, 0);
            }

            // The indexer throws if a key is missing; the null check below only catches keys
            // present with a JSON null.
            var timestamp = json["timestamp"];
            var token = json["token"];

            if (timestamp == null || token == null)
            {
                return (string.Empty, string.Empty, 0);
            }

            // The number is parsed as a double and truncated: "1563.9" becomes 1563.
            return (pathHashed, token.ToString(), (int)Convert.ToDouble(timestamp.ToString()));
        }

        /// <summary>
        /// Returns the dmk1 and dmk3 cookie values, reloading the root page once if either is
        /// missing or expired.
        /// </summary>
        private async Task<(string, string)> GetSignedData()
        {
            var uri = new Uri("https://share.dmhy.org/");
            var cookies = _httpHandler.CookieContainer.GetCookies(uri);
            var strVe = cookies["dmk1"];
            var strVel = cookies["dmk3"];

            if (strVe == null || strVe.Expired || strVel == null || strVel.Expired)
            {
                // Only the headers are read; the request exists so the response's cookies fill the
                // container.
                using var response = await _httpClient.GetAsync("https://share.dmhy.org/", HttpCompletionOption.ResponseHeadersRead);

                cookies = _httpHandler.CookieContainer.GetCookies(uri);
                strVe = cookies["dmk1"];
                strVel = cookies["dmk3"];
            }

            return (strVe?.Value, strVel?.Value);
        }

        private string ComputeSignature(string key, string time, string secret, string body)
        {
            // Parts "k", "t", "s", "b" are hashed as "k&t&s&b".
            return Md5Hex(string.Join("&", key, time, secret, body));
        }

        private string HashWithSalt(string value)
        {
            return Md5Hex(value + "YOUR_SIGN_SALT");
        }

        private static string Md5Hex(string value)
        {
            using var provider = MD5.Create();

            // BitConverter yields dash-separated upper-case pairs; removing dashes and
            // lower-casing gives 32 lowercase hex characters.
            return BitConverter.ToString(provider.ComputeHash(Encoding.UTF8.GetBytes(value))).Replace("-", "").ToLowerInvariant();
        }
    }
}
