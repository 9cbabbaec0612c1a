namespace Zensatec.Entity.Model;

/// <summary>
/// Aggregates several lists so the home page needs one request.
/// </summary>
public class HomepageResponseV2 : ResponseBase
{
    /// <summary>
    /// banner列表
    /// </summary>
    public BannerPageItem[] banners { get; set; }

    /// <summary>
    /// 追番列表
    /// </summary>
    public BangumiQueueIntroV2[] bangumiQueueIntroList { get; set; }

    /// <summary>
    /// 当季新番列表
    /// </summary>
    public BangumiIntro[] shinBangumiList { get; set; }

    /// <summary>
    /// 新番放送季度列表
    /// </summary>
    public BangumiSeason[] bangumiSeasons { get; set; }

    /// <summary>
    /// 热门种子
    /// </summary>
    public PopularTorrentItem[] popularTorrents { get; set; }
}
