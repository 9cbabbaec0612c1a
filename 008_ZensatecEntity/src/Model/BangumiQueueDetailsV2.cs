/*
 * Queue entries giving each anime's id, title, air state, cover, search keyword and last-watched
 * time, with a nested array of its episodes.
 */
using System;
using Newtonsoft.Json;

namespace Zensatec.Entity.Model;

public class BangumiQueueDetailsV2
{
    public int animeId { get; set; }

    public string animeTitle { get; set; }

    public bool isOnAir { get; set; }

    public string imageUrl { get; set; }

    public string searchKeyword { get; set; }

    /// <summary>
    /// 最近一次观看时间
    /// </summary>
    public DateTime? lastWatched { get; set; }

    public BangumiQueueEpisodeV2[] episodes { get; set; }
}

public class BangumiQueueEpisodeV2
{
    public long episodeId { get; set; }

    public string episodeTitle { get; set; }

    public DateTime? airDate { get; set; }

    /// <summary>
    /// JsonIgnore keeps this flag out of Newtonsoft.Json output and input, so it is only set and
    /// read in process.
    /// </summary>
    [JsonIgnore]
    public bool IsLibraryFileExists { get; set; }
}
