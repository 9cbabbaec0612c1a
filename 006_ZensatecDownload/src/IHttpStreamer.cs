using System;
using System.Threading.Tasks;

namespace Zensatec.Download;

/// <summary>
/// 流传输的HTTP通信服务
/// </summary>
public interface IHttpStreamer
{
    /// <summary>
    /// 流传输对应的下载器的哈希
    /// </summary>
    string Hash { get; }

    /// <summary>
    /// 需要下载的视频文件在本地保存的路径
    /// </summary>
    string FilePath { get; }
        
    /// <summary>
    /// 确保视频下载服务的状态是开始执行，如果还未开始则启动
    /// </summary>
    /// <param name="reportSpeed">用来反馈下载视频的速度</param>
    /// <returns></returns>
    Task EnsureBeginStatus(Action<long> reportSpeed);

    /// <summary>
    /// 请求取消下载（用于播放视频退出时）
    /// </summary>
    void RequestCancel();
        
    /// <summary>
    /// 请求提供流传输给HTTP服务器用的IP地址
    /// </summary>
    /// <returns></returns>
    string GetUri();
}
