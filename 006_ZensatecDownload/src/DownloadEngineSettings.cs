namespace Zensatec.Download;

/// <summary>
/// 默认的配置
/// </summary>
public class DownloadEngineSettings
{
    /// <summary>
    /// 下载的端口，设置为0则自动选择
    /// </summary>
    public ushort Port { get; set; }

    /// <summary>
    /// DHT端口，设置为0则会自动选择
    /// </summary>
    public ushort DhtPort { get; set; }
    

    /// <summary>
    /// 开启UPNP
    /// </summary>
    public bool EnableUpnp { get; set; }

    /// <summary>
    /// 开启DHT
    /// </summary>
    public bool EnableDht { get; set; }

    /// <summary>
    /// 开启Tracker
    /// </summary>
    public bool EnableCustomTracker { get; set; }

    /// <summary>
    /// 开启Hole Punch
    /// </summary>
    public bool EnableHoleServer { get; set; }

    /// <summary>
    /// 开启本地客户端发现
    /// </summary>
    public bool EnableLocalDiscovery { get; set; }

    /// <summary>
    /// 开启私有任务（PrivateTask）
    /// </summary>
    public bool EnablePrivateTask { get; set; }

    /// <summary>
    /// 下载速度
    /// </summary>
    public int MaximumDownloadSpeed { get; set; }

    /// <summary>
    /// 上传速度
    /// </summary>
    public int MaximumUploadSpeed { get; set; }

    /// <summary>
    /// 开启快速恢复
    /// </summary>
    public bool EnableFastResume { get; set; }

    /// <summary>
    /// 本地客户端发现时允许公开的对等客户端
    /// </summary>
    public bool IsAllowPublicPeersInLocalPeerDiscovery { get; set; }
}
