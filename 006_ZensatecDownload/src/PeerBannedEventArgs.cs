using System;

namespace Zensatec.Download;

/// <summary>
/// Payload of IDownloadEngine.PeerBanned. It does not derive from EventArgs, and BanTime is meant
/// to carry UTC.
/// </summary>
public class PeerBannedEventArgs
{
    /// <summary>
    /// 封禁理由
    /// </summary>
    public string Reason { get; set; }

    /// <summary>
    /// Peer ID
    /// </summary>
    public string PeerId { get; set; }

    /// <summary>
    /// IP地址
    /// </summary>
    public string Ip { get; set; }

    /// <summary>
    /// 对等客户端的URI
    /// </summary>
    public string Uri { get; set; }

    /// <summary>
    /// 任务名
    /// </summary>
    public string TaskName { get; set; }

    /// <summary>
    /// 被封禁的UTC时间
    /// </summary>
    public DateTime BanTime { get; set; }
}
