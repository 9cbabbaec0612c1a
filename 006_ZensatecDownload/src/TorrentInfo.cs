namespace Zensatec.Download;

/// <summary>
/// 种子信息
/// </summary>
public class TorrentInfo
{
    /// <summary>
    /// 种子文件
    /// </summary>
    public TorrentFile[] TorrentFiles { get; set; }

    /// <summary>
    /// InfoHash
    /// </summary>
    public string InfoHash { get; set; }

    /// <summary>
    /// 种子名
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 发布者
    /// </summary>
    public string Publisher { get; set; }
}

/// <summary>
/// 种子文件信息
/// </summary>
public class TorrentFile
{
    /// <summary>
    /// 文件的索引
    /// </summary>
    public int FileIndex { get; set; }

    /// <summary>
    /// 文件的路径和名字
    /// </summary>
    public string FilePathName { get; set; }

    /// <summary>
    /// 文件大小
    /// </summary>
    public long FileSize { get; set; }
}
