namespace Zensatec.Download;

/// <summary>
/// 连接类型
/// </summary>
public enum DownloadingConnectionType
{
    /// <summary>
    /// TCP
    /// </summary>
    TCP,
    /// <summary>
    /// P2SP
    /// </summary>
    P2SP,
    /// <summary>
    /// UDP
    /// </summary>
    UDP,
    /// <summary>
    /// 未知
    /// </summary>
    Unknown,
}
