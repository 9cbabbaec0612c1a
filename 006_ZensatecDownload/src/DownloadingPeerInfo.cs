namespace Zensatec.Download;

/// <summary>
/// 对等客户端基本信息
/// </summary>
public class DownloadingPeerBasicInfo
{

    /// <summary>
    /// 对等客户端ID
    /// </summary>
    public string PeerId { get; set; }

    /// <summary>
    /// 对等客户端IP
    /// </summary>
    public string Ip { get; set; }

    /// <summary>
    /// 对等客户端端口
    /// </summary>
    public int Port { get; set; }

    /// <summary>
    /// 对等客户端客户端
    /// </summary>
    public string Client { get; set; }

    /// <summary>
    /// URI地址
    /// </summary>
    public string Uri { get; set; }
}
/// <summary>
/// 某对等客户端的信息
/// </summary>
public class DownloadingPeerInfo: DownloadingPeerBasicInfo
{
    /// <summary>
    /// 下载速度
    /// </summary>
    public int DownloadSpeed { get; set; }

    /// <summary>
    /// 上传速度
    /// </summary>
    public int UploadSpeed { get; set; }

    /// <summary>
    /// 下载的字节数（未经HASH校验）
    /// </summary>
    public ulong DownloadedBytes { get; set; }

    /// <summary>
    /// 上传的字节数（未经HASH校验）
    /// </summary>
    public ulong UploadedBytes { get; set; }

    /// <summary>
    /// 上传速度限制
    /// </summary>
    public int UploadLimit { get; set; }

    /// <summary>
    /// 下载速度限制
    /// </summary>
    public int DownloadLimit { get; set; }

    /// <summary>
    /// 下载百分比
    /// </summary>
    public double CompletePercent { get; set; }

    /// <summary>
    /// 连接类型
    /// </summary>
    public DownloadingConnectionType ConnectionType { get; set; }
}
