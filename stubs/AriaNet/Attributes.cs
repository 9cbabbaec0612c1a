// Stand-in for AriaNet's result types (namespace AriaNet.Attributes), as aria2 returns them.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AriaNet.Attributes
{
    public class AriaVersionInfo
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("enabledFeatures")]
        public List<string> EnabledFeatures { get; set; }
    }

    public class AriaStatus
    {
        [JsonProperty("gid")]
        public string TaskId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>Hex info hash of a BitTorrent download; null for other downloads.</summary>
        [JsonProperty("infoHash")]
        public string InfoHash { get; set; }
    }
}
