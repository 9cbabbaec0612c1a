namespace Zensatec.Download;

/// <summary>
/// 和内容相关的有效的扩展Key
/// </summary>
public static class SettingKeys
{
    /// <summary>
    /// 忽略的文件
    /// </summary>
    public const string IGNORE = "Ignore";

    /// <summary>
    /// Tracker的URL数组（string[]）
    /// </summary>
    public const string TRACKER = "Tracker";
        
    /// <summary>
    /// 私有任务
    /// </summary>
    public const string PRIVATE_TASK = "PrivateTask";
}
