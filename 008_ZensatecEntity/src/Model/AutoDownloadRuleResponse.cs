/*
 * Response carrying one AutoDownloadRule alongside the shared ResponseBase fields.
 */
namespace Zensatec.Entity.Model;

public class AutoDownloadRuleResponse : ResponseBase
{
    public AutoDownloadRule rule { get; set; }
}
