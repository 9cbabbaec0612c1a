using System;

namespace Zensatec.Download;

/// <summary>
/// 下载中的Tracker
/// </summary>
public class DownloadingTrackerInfo
{
    /// <summary>
    /// Tracker的索引
    /// </summary>
    public int Index { get; set; }

    /// <summary>
    /// Tracker的URI（可能是DHT）
    /// </summary>
    public Uri Uri { get; set; }

    /// <summary>
    /// 上次Scrape是否成功
    /// </summary>
    public bool LastScrapeSucceeded { get; set; }

    /// <summary>
    /// 上次Scrape过去的时间
    /// </summary>
    public TimeSpan TimeSinceLastScrape { get; set; }

    /// <summary>
    /// 上次Announce是否成功
    /// </summary>
    public bool LastAnnounceSucceeded { get; set; }

    /// <summary>
    /// 上次Announce过去的时间
    /// </summary>
    public TimeSpan TimeSinceLastAnnounce { get; set; }
}
