using System;

namespace Zensatec.Entity.Model;

/// <summary>
/// airDate is nullable, so an unknown air time stays null rather than becoming DateTime.MinValue.
/// </summary>
public class BangumiQueueIntroV2
{
    /// <summary>
    /// 作品Id
    /// </summary>
    public int animeId { get; set; }

    /// <summary>
    /// 作品标题
    /// </summary>
    public string animeTitle { get; set; }

    /// <summary>
    /// 剧集标题
    /// </summary>
    public string episodeTitle { get; set; }

    /// <summary>
    /// 放出时间
    /// </summary>
    public DateTime? airDate { get; set; }

    /// <summary>
    /// 封面图片
    /// </summary>
    public string imageUrl { get; set; }

    /// <summary>
    /// 简介
    /// </summary>
    public string description { get; set; }

    /// <summary>
    /// 是否在播
    /// </summary>
    public bool isOnAir { get; set; }
}
