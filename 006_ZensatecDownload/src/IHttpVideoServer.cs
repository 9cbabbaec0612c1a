namespace Zensatec.Download;

/// <summary>
/// 视频流传输HTTP通信服务
/// </summary>
public interface IHttpVideoServer
{
    /// <summary>
    /// 初始化传输服务（必须调用，并且一个HTTP服务同时只能初始化为一个流传输）
    /// </summary>
    /// <param name="streamer">需要传输的流传输服务对象</param>
    void Initialize(IStreamer streamer);


    /// <summary>
    /// HTTP可以访问的地址
    /// </summary>
    string Url { get; }

    /// <summary>
    /// 视频文件本地路径
    /// </summary>
    string FilePath { get; }
        
    /// <summary>
    /// 停止处理视频客户端的HTTP访问
    /// </summary>
    void StopCurrent();
}
