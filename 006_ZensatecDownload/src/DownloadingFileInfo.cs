namespace Zensatec.Download;

/// <summary>
/// 下载中的文件
/// </summary>
public class DownloadingFileInfo
{
    /// <summary>
    /// 文件的索引
    /// </summary>
    public int FileIndex { get; set; }

    /// <summary>
    /// 文件名
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// 文件的路径
    /// </summary>
    public string FilePath { get; set; }

    /// <summary>
    /// 下载进度
    /// </summary>
    public double Progress { get; set; }

    /// <summary>
    /// 文件大小（字节）
    /// </summary>
    public long FileSize { get; set; }
}
