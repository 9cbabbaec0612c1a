/*
 * Holds one bangumi search hit; Json.NET fills AvId from the "av" key.
 */
using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    public class BilibiliSearchBangumiResult
    {
        [JsonProperty("av")]
        public int AvId { get; set; }
        public string title { get; set; }
    }
}
