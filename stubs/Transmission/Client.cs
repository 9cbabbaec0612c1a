// Stand-in for Transmission.API.RPC's Client: Transmission RPC over HTTP POST, with the
// X-Transmission-Session-Id handshake and basic authentication.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Transmission.API.RPC.Entity;

namespace Transmission.API.RPC
{
    /// <summary>
    /// Offers only GetSessionInformationAsync; the library's Client also has torrent methods such
    /// as TorrentAddAsync and TorrentGetAsync.
    /// </summary>
    public class Client
    {
        private const string SessionIdHeader = "X-Transmission-Session-Id";
        private static readonly HttpClient httpClient = new HttpClient();

        public string Url { get; }

        public string SessionID { get; private set; }

        private readonly AuthenticationHeaderValue authorization;

        public Client(string url, string sessionID = null, string login = null, string password = null)
        {
            Url = url;
            SessionID = sessionID;
            if (!string.IsNullOrEmpty(login))
            {
                authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + password)));
            }
        }

        public async Task<SessionInfo> GetSessionInformationAsync()
        {
            var arguments = await SendRequestAsync("session-get");
            return arguments.ToObject<SessionInfo>();
        }

        private async Task<JObject> SendRequestAsync(string method)
        {
            var body = new JObject { ["method"] = method, ["arguments"] = new JObject() }.ToString(Newtonsoft.Json.Formatting.None);
            for (var attempt = 0; ; attempt++)
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, Url))
                {
                    request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                    request.Headers.Authorization = authorization;
                    if (SessionID != null)
                    {
                        request.Headers.Add(SessionIdHeader, SessionID);
                    }
                    using (var response = await httpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        // 409: the server hands out the current session id; retry once with it.
                        if (response.StatusCode == HttpStatusCode.Conflict && attempt == 0
                            && response.Headers.TryGetValues(SessionIdHeader, out var ids))
                        {
                            SessionID = ids.First();
                            continue;
                        }
                        response.EnsureSuccessStatusCode();
                        var reply = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        var result = (string)reply["result"];
                        if (result != "success")
                        {
                            throw new InvalidOperationException("Transmission error: " + result);
                        }
                        return (JObject)reply["arguments"];
                    }
                }
            }
        }
    }
}
