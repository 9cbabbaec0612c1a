/*
 * Maps the top-level season JSON object with Json.NET, reading only its mediaInfo member into
 * MediaInfo.
 */
using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    public class BilibiliSeasonInfoFromSource
    {
        [JsonProperty("mediaInfo")]
        public MediaInfo MediaInfo { get; set; }

        /// <summary>
        /// Other JSON members are ignored, and a missing mediaInfo key leaves MediaInfo null.
        /// </summary>
        public static BilibiliSeasonInfoFromSource FromJson(string json) => JsonConvert.DeserializeObject<BilibiliSeasonInfoFromSource>(json);
    }
}
