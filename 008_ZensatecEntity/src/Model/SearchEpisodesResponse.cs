/*
 * Episode search response that groups results by anime, where each SearchEpisodesAnime holds an
 * id, title and type plus its episode list. hasMore reports that more results exist. The type is
 * written by name through StringEnumConverter, spelled here with full namespaces rather than using
 * directives.
 */
namespace Zensatec.Entity.Model;

public class SearchEpisodesResponse : ResponseBase
{
    public bool hasMore { get; set; }

    public SearchEpisodesAnime[] animes { get; set; }
}

public class SearchEpisodesAnime
{
    public int animeId { get; set; }
    public string animeTitle { get; set; }

    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public AnimeType type { get; set; }

    public string typeDescription { get; set; }

    public SearchEpisodeDetails[] episodes { get; set; }
}

public class SearchEpisodeDetails
{
    /// <summary>
    /// 剧集Id
    /// </summary>
    public long episodeId { get; set; }

    /// <summary>
    /// 剧集名称
    /// </summary>
    public string episodeTitle { get; set; }
}
