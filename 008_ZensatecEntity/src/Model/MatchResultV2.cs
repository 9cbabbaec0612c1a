/*
 * Match result with episode and anime ids, titles, type, a shift value and a cover url.
 * StringEnumConverter writes type as its enum member name, not its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Zensatec.Entity.Model;

public class MatchResultV2
{
    public long episodeId { get; set; }
    public int animeId { get; set; }
    public string animeTitle { get; set; }
    public string episodeTitle { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    public AnimeType type { get; set; }
    public string typeDescription { get; set; }

    public double shift { get; set; }
    public string imageUrl { get; set; }
}
