using System;

namespace Zensatec.Entity.Model;

/// <summary>
/// Initialisers set maxCount to 10 and autoStart and chooseNewerIfDuplicate to true when a field is
/// absent from the payload.
/// </summary>
public class AutoDownloadRule
{
    /// <summary>
    /// 规则Id
    /// </summary>
    public string id { get; set; }
    /// <summary>
    /// 规则名称
    /// </summary>
    public string description { get; set; }
    /// <summary>
    /// 匹配字符
    /// </summary>
    public string keyword { get; set; }
    /// <summary>
    /// 字幕组过滤
    /// </summary>
    public int? subgroupId { get; set; }
    /// <summary>
    /// 类型过滤
    /// </summary>
    public int? typeId { get; set; }
    /// <summary>
    /// RSS订阅源
    /// </summary>
    public string rss { get; set; }
    /// <summary>
    /// 规则创建时间
    /// </summary>
    public DateTime createdTime { get; set; }
    /// <summary>
    /// 规则起始时间
    /// </summary>
    public DateTime? startTime { get; set; }
    /// <summary>
    /// 字幕组名称（非上传字段）
    /// </summary>
    public string subgroupName { get; set; }
    /// <summary>
    /// 类型（非上传字段）
    /// </summary>
    public string typeName { get; set; }
    /// <summary>
    /// 限制文件最小大小(kb)
    /// </summary>
    public int limitFileSize { get; set; }
    /// <summary>
    /// 最大寻找次数（默认10次）
    /// </summary>
    public int maxCount { get; set; } = 10;
    /// <summary>
    /// 找到种子后是否自动下载并添加
    /// </summary>
    public bool autoStart { get; set; } = true;
    /// <summary>
    /// 找到重复文件时是否选择更新的种子
    /// </summary>
    public bool chooseNewerIfDuplicate { get; set; } = true;
    /// <summary>
    /// 该规则最后被拉取修改的时间
    /// </summary>
    public long version { get; set; }
    /// <summary>
    /// 是否是共享规则
    /// </summary>
    public bool isShared { get; set; }
}
