using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zensatec.Download;

/// <summary>
/// 创建下载引擎的接口
/// </summary>
public interface IDownloadEngine
{
    /// <summary>
    /// 对等客户端被封禁时触发
    /// </summary>
    EventHandler<PeerBannedEventArgs> PeerBanned { get; set; }


    /// <summary>
    /// 是否支持流媒体（播放视频的时候可以边下载边播放）
    /// </summary>
    bool SupportStream { get; }
        
    /// <summary>
    /// 对等客户端的过滤规则
    /// </summary>
    IReadOnlyList<string> PeerIdFilter { get; set; }
        
    /// <summary>
    /// 自定义的IP过滤规则（内部，自动封禁的IP段必须通过这个规则）
    /// </summary>
    CidrMultiFilter CustomFilter { get; set; }
        
    /// <summary>
    /// 自动封禁的IP过滤规则（内部）
    /// </summary>
    CidrMultiFilter AutoBanFilter { get; set; }
        
    /// <summary>
    /// 共享的IP过滤规则
    /// </summary>
    CidrMultiFilter SharedFilter { get; set; }
        
    /// <summary>
    /// 使用该方法初始化下载引擎
    /// </summary>
    /// <param name="workingFolder">存储引擎所需类库、和引擎相关数据的文件夹</param>
    /// <param name="settings">引擎参数</param>
    void InitializeDownloadEngine(string workingFolder, DownloadEngineSettings settings);

    /// <summary>
    /// 创建下载器。
    /// </summary>
    /// <param name="url">用于下载的URL，可以是Magnet的URL或者本地Torrent元数据文件（Windows请使用Uri来传递文件，不要直接使用路径传递）。</param>
    /// <param name="downloadPath">下载的文件存储到的本地路径</param>
    /// <param name="settings">一些下载器相关的参数</param>
    /// <param name="createStreamer">是否创建流传输（可以边下边播）</param>
    /// <returns>返回自动注册之后的下载器。</returns>
    Task<IDownloader> CreateDownloader(string url,string downloadPath,Dictionary<string, string> settings, bool createStreamer=false);

    /// <summary>
    /// 检查URL是否有效的磁链URL
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    bool CheckValid(string url);

    /// <summary>
    /// 用于下载的URL，如果是磁力链，则是INFO_HASH，如果是内容文件，则是文件哈希。
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    string GetIdentify(string url);

    /// <summary>
    /// 删除某个下载器
    /// </summary>
    /// <param name="downloader"></param>
    /// <returns></returns>
    Task UnRegister(IDownloader downloader);

    /// <summary>
    /// Loads a local torrent metadata file by path and returns its file list, info hash, name and
    /// publisher without creating or registering a downloader.
    /// </summary>
    TorrentInfo LoadTorrent(string torrentFile);

    /// <summary>
    /// 设置下载速度限制（总体限制）
    /// </summary>
    /// <param name="download">下载速度限制（KB/S），-1是不限制</param>
    /// <param name="upload">上传速度限制（KB/S），-1是不限制</param>
    /// <returns></returns>
    Task SetSpeedLimit(int download,int upload);

    /// <summary>
    /// 停止下载引擎
    /// </summary>
    /// <returns></returns>
    Task StopEngine();

    /// <summary>
    /// 获取当前下载引擎的状态
    /// </summary>
    /// <returns></returns>
    string GetStatus();

    /// <summary>
    /// Resolves a magnet URI through DHT and writes the resulting torrent metadata to
    /// torrentFilePath. The cancellation token lets a caller abandon a lookup that may never finish
    /// when no peer answers.
    /// </summary>
    Task ParseMagnetFromDht(string magnetUri, string torrentFilePath, CancellationToken cancellationToken);
}
