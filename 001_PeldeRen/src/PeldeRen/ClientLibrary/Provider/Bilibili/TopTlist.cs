/*
 * Binds five numeric counters from one JSON object, one property per key. Each counter defaults to
 * 0 when its key is missing.
 */
using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    public class TopTlist
    {
        [JsonProperty("special")]
        public long Special { get; set; }

        [JsonProperty("upuser")]
        public long Upuser { get; set; }

        [JsonProperty("bangumi")]
        public long Bangumi { get; set; }

        [JsonProperty("topic")]
        public long Topic { get; set; }

        [JsonProperty("video")]
        public long Video { get; set; }
    }
}
