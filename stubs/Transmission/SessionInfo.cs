// Stand-in for Transmission.API.RPC.Entity.SessionInfo: the session-get fields the program reads.
using Newtonsoft.Json;

namespace Transmission.API.RPC.Entity
{
    public class SessionInfo
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("rpc-version")]
        public int RpcVersion { get; set; }
    }
}
