namespace Zensatec.Entity.Model;

/// <summary>
/// Rules are upserts and removedRuleIds are deletions; the client applies both to reach the
/// server's set.
/// </summary>
public class AutoDownloadRuleListResponse : ResponseBase
{
    /// <summary>
    /// 需要新增或更新的规则
    /// </summary>
    public AutoDownloadRule[] rules { get; set; }

    /// <summary>
    /// 已被删除需要客户端删除的规则Id
    /// </summary>
    public string[] removedRuleIds { get; set; }
}
