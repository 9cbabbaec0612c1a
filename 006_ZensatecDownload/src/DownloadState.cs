namespace Zensatec.Download;

/// <summary>
/// 下载状态
/// </summary>
public enum DownloadState
{
    /// <summary>
    /// 等待开始
    /// </summary>
    WaitingForStart,

    /// <summary>
    /// 正在开始
    /// </summary>
    Starting,

    /// <summary>
    /// 下载中
    /// </summary>
    Downloading,

    /// <summary>
    /// 暂停
    /// </summary>
    Paused,

    /// <summary>
    /// 做种中
    /// </summary>
    Seeding,

    /// <summary>
    /// 正在关闭
    /// </summary>
    Stopping,

    /// <summary>
    /// 已经停止
    /// </summary>
    Stopped,

    /// <summary>
    /// 哈希校验下载的种子文件
    /// </summary>
    Hashing,

    /// <summary>
    /// 获取Metadata（只有是磁力下载是才会触发）
    /// </summary>
    Metadata,

    /// <summary>
    /// 错误
    /// </summary>
    Error,

    /// <summary>
    /// 已完成
    /// </summary>
    Completed,

    /// <summary>
    /// 已删除
    /// </summary>
    Deleted
}
