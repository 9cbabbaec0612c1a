/*
 * Sync request whose only payload is an array of rule id strings, with no validation attributes.
 */
namespace Zensatec.Entity.Model;

public class AutoDownloadRuleSyncRequest
{
    /// <summary>
    /// 客户端的所有规则Id
    /// </summary>
    public string[] currentRuleIds { get; set; }
}
