/*
 * Describes one anime in the play history together with its episodes. StringEnumConverter writes
 * type as its enum name, and the episodes array can be null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Zensatec.Entity.Model
{
    public class UserPlayHistoryAnime
    {
        public int animeId { get; set; }

        public string? animeTitle { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public AnimeType type { get; set; }

        public string? typeDescription { get; set; }

        public string? imageUrl { get; set; }

        public bool isOnAir { get; set; }

        public BangumiEpisode[]? episodes { get; set; }
    }
}
