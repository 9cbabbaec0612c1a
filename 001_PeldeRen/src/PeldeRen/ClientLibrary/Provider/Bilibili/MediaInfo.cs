/*
 * Holds the media details of a season document. Each property is bound by JsonProperty to its JSON
 * key, and the episodes sit in an array of EpisodeFromSource. The season id is nested one level
 * deeper, in Param.
 */
using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    public class MediaInfo
    {
        [JsonProperty("actors")]
        public string Actors { get; set; }

        [JsonProperty("alias")]
        public string Alias { get; set; }

        [JsonProperty("chn_name")]
        public string ChnName { get; set; }

        [JsonProperty("cover")]
        public string Cover { get; set; }

        /// <summary>
        /// Null when the episodes key is absent or is JSON null, not an empty array, so callers
        /// must check it before looping.
        /// </summary>
        [JsonProperty("episodes")]
        public EpisodeFromSource[] Episodes { get; set; }

        [JsonProperty("evaluate")]
        public string Evaluate { get; set; }

        /// <summary>
        /// A missing media_id leaves 0, since long cannot be null.
        /// </summary>
        [JsonProperty("media_id")]
        public long MediaId { get; set; }

        [JsonProperty("origin_name")]
        public string OriginName { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("type_name")]
        public string TypeName { get; set; }

        [JsonProperty("param")]
        public Param Param { get; set; }
    }
}
