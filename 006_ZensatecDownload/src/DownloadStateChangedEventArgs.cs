using System;

namespace Zensatec.Download;

/// <summary>
/// 下载状态发生变化事件的参数
/// </summary>
public class DownloadStateChangedEventArgs: EventArgs
{
    /// <summary>
    /// 原来的状态
    /// </summary>
    public DownloadState OldState { get; set; }

    /// <summary>
    /// 现在的状态
    /// </summary>
    public DownloadState NewState { get; set; }
    /// <summary>
    /// 正在下载的下载器
    /// </summary>
    public IDownloader Downloader { get; set; }
}
