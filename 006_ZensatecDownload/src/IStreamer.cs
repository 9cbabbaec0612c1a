using System;
using System.Threading.Tasks;

namespace Zensatec.Download;

/// <summary>
/// 流传输
/// </summary>
public interface IStreamer
{
    /// <summary>
    /// 需传输的文件路径
    /// </summary>
    string FilePath { get; }

    /// <summary>
    /// 需要传输的文件总大小
    /// </summary>
    long TotalLength { get; }

    /// <summary>
    /// 流传输对应的下载器的哈希
    /// </summary>
    string Hash { get; }
        
    /// <summary>
    /// 已请求停止下载
    /// </summary>
    bool IsCancellationRequested { get; }
        
    /// <summary>
    /// 确保当前仅传输的下载任务已经执行了，如果没有则启动他
    /// </summary>
    /// <param name="reportSpeed">用来反馈下载视频速度的回调</param>
    Task EnsureBeginStatus(Action<int> reportSpeed);

    /// <summary>
    /// 设置传输的文件头开始的位置
    /// </summary>
    /// <param name="startPosition"></param>
    void SetStreamRequest(long startPosition);
        
    /// <summary>
    /// 获取当前已经下载的字节数
    /// </summary>
    /// <param name="startPosition"></param>
    /// <returns></returns>
    long GetDownloadedBytes(long startPosition);
        
        
    /// <summary>
    /// 请求停止下载
    /// </summary>
    void RequestCancel();
}
