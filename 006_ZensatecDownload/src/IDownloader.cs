using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zensatec.Download;

/// <summary>
/// 下载器，每个磁链一个下载器
/// </summary>
public interface IDownloader : IDisposable
{
    #region 基础信息
        
    /// <summary>
    /// 下载的标题
    /// </summary>
    string Title { get; }

        
        
    /// <summary>
    /// 用来下载的磁链
    /// </summary>
    string Url { get; }
        
       
        
    /// <summary>
    /// 下载内容保存到的本地路径
    /// </summary>
    string LocalPath { get; }
        
        
        
    /// <summary>
    /// 下载速度 byte/s
    /// </summary>
    int DownloadSpeed { get; }
        
    /// <summary>
    /// 上传速度 byte/s
    /// </summary>
    int UploadSpeed { get; }

    /// <summary>
    /// 已经下载的大小 byte
    /// </summary>
    long TotalDownloaded { get; }
        
    /// <summary>
    /// 需要下载的总大小（根据被HASH校验之后的内容， Byte）
    /// </summary>
    long TotalLength { get; }

    /// <summary>
    /// 上传的总大小 byte
    /// </summary>
    long TotalUploaded { get; }
        
    /// <summary>
    /// 下载进度(0到1)
    /// </summary>
    double Progress { get;  }
        
    /// <summary>
    /// 任务开始时间
    /// </summary>
    string StartTime { get; }
        
    /// <summary>
    /// 当前下载内容的状态
    /// </summary>
    DownloadState State { get; }
        
    /// <summary>
    /// 正在视频流传输
    /// </summary>
    bool InStreaming { get; }
    #endregion

    /// <summary>
    /// 状态改变之后触发的事件
    /// </summary>
    event EventHandler<DownloadStateChangedEventArgs> StateChanged;

    #region 基础方法

    /// <summary>
    /// 开始下载任务
    /// </summary>
    /// <param name="getHttpUrlsTask">一个返回Http URL数组的Task，可以为空，但是不为空的话中间的阻塞不能占用主线程</param>
    /// <returns></returns>
    Task Start(Func<Task<string[]>> getHttpUrlsTask =null);

    /// <summary>
    /// 暂停下载任务
    /// </summary>
    /// <returns></returns>
    Task Pause();

    /// <summary>
    /// 停止下载任务
    /// </summary>
    /// <param name="removeFiles">是否清理已下载的任务</param>
    /// <returns></returns>
    Task Stop(bool removeFiles);

    /// <summary>
    /// 这个方法除了能获取当前的地址之外，还能获取该下载器停止之前的地址
    /// </summary>
    /// <returns></returns>
    string GetIdentify();

    /// <summary>
    /// 获取这个磁链的下载文件的情况
    /// </summary>
    /// <returns></returns>
    List<DownloadingFileInfo> GetFiles();
    #endregion
        
    #region 高级方法

    /// <summary>
    /// 获取一些不使用属性获取类型的其他键值
    /// </summary>
    /// <returns>内容说明： Ignore: 当前任务忽略的文件索引列表（number[]） </returns>
    Dictionary<string, string> GetDownloaderInfo();

    /// <summary>
    /// 忽略某些文件。
    /// </summary>
    /// <param name="ignoredFileIndexes">文件索引</param>
    /// <returns></returns>
    Task SetIgnoredFiles(int[] ignoredFileIndexes);

    /// <summary>
    /// 获取对等客户端的信息
    /// </summary>
    /// <returns></returns>
    Task<List<DownloadingPeerInfo>> GetPeerInfo();

    /// <summary>
    /// 获取那个时候Tracker的信息（Http/Http+UDP协议才可用）
    /// </summary>
    /// <returns></returns>
    Task<List<DownloadingTrackerInfo>> GetTrackerInfo();

    /// <summary>
    /// 设置下载速度限制（对当前任务）
    /// </summary>
    /// <param name="download">下载速度限制（KB/S），-1是不限制</param>
    /// <param name="upload">上传速度限制（KB/S），-1是不限制</param>
    /// <returns></returns>
    Task SetSpeedLimit(int download, int upload);

    /// <summary>
    /// 创建流传输服务
    /// </summary>
    /// <param name="fileIndex">需要流传输的文件索引</param>
    /// <returns></returns>
    Task<IHttpStreamer> CreateStreamer(int fileIndex);

    /// <summary>
    /// 获取播放器用的流传输
    /// </summary>
    /// <param name="fileIndex">需要流传输的文件索引</param>
    /// <returns></returns>
    IStreamer GetStreamer(int fileIndex);

    /// <summary>
    /// 初始化流传输任务（初始化之后才能获取文件总大小、Hash值）
    /// </summary>
    /// <returns></returns>
    Task InitStreaming();

    /// <summary>
    /// 获取下载限速的大小
    /// </summary>
    /// <returns>返回值第一个是下载限速，第二个是上传限速（-1为未设置）</returns>
    Task<Tuple<int,int>> GetSpeedLimit();

    /// <summary>
    /// 自动与服务器同步下载信息——对等客户端列表，并且封禁掉蛮横的客户端与IP。
    /// </summary>
    /// <returns></returns>
    Task<DownloadingPeerBasicInfo[]> ExecuteAutoBanPeers();
        
    /// <summary>
    /// 断开一个对等客户端的连接。
    /// </summary>
    /// <param name="peerIdOrIp">PeerId或者IP地址</param>
    /// <returns></returns>
    Task DisconnectPeer(string peerIdOrIp);
    #endregion

}
