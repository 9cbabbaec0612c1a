// Stand-in for AriaNet's AriaManager: an aria2 JSON-RPC 2.0 client over HTTP POST.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AriaNet.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AriaNet
{
    public class AriaManager
    {
        private readonly string rpcUrl;
        private readonly string token;
        private readonly HttpClient httpClient;

        public AriaManager(string rpcUrl, string token, HttpClient httpClient)
        {
            this.rpcUrl = rpcUrl;
            this.token = token;
            this.httpClient = httpClient;
        }

        public Task<AriaVersionInfo> GetVersion()
        {
            return Call<AriaVersionInfo>("aria2.getVersion");
        }

        /// <summary>Active, waiting and stopped downloads, in that order.</summary>
        public async Task<List<AriaStatus>> GetAllStatus()
        {
            var active = await Call<List<AriaStatus>>("aria2.tellActive");
            var waiting = await Call<List<AriaStatus>>("aria2.tellWaiting", 0, int.MaxValue);
            var stopped = await Call<List<AriaStatus>>("aria2.tellStopped", 0, int.MaxValue);
            return active.Concat(waiting).Concat(stopped).ToList();
        }

        /// <summary>Adds a .torrent file; returns the GID of the new download.</summary>
        public Task<string> AddTorrent(string filePath)
        {
            return Call<string>("aria2.addTorrent", Convert.ToBase64String(File.ReadAllBytes(filePath)));
        }

        public Task<string> SaveSession()
        {
            return Call<string>("aria2.saveSession");
        }

        private async Task<T> Call<T>(string method, params object[] parameters)
        {
            var list = new List<object>();
            if (!string.IsNullOrEmpty(token))
            {
                list.Add("token:" + token);
            }
            list.AddRange(parameters);
            var request = new JObject
            {
                ["jsonrpc"] = "2.0",
                ["id"] = Guid.NewGuid().ToString("N"),
                ["method"] = method,
                ["params"] = JArray.FromObject(list)
            };
            using (var content = new StringContent(request.ToString(Formatting.None), Encoding.UTF8, "application/json"))
            using (var response = await httpClient.PostAsync(rpcUrl, content).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                JObject reply;
                try
                {
                    reply = JObject.Parse(text);
                }
                catch (JsonReaderException)
                {
                    response.EnsureSuccessStatusCode();
                    throw;
                }
                // aria2 answers an RPC error with a non-2xx status and an "error" object.
                if (reply["error"] is JObject error)
                {
                    throw new InvalidOperationException($"aria2 error {error["code"]}: {error["message"]}");
                }
                response.EnsureSuccessStatusCode();
                return reply["result"].ToObject<T>();
            }
        }
    }
}
