/*
 * Response wrapping one BangumiDetails object together with the shared ResponseBase fields.
 */
namespace Zensatec.Entity.Model;

public class BangumiDetailsResponse : ResponseBase
{
    public BangumiDetails bangumi { get; set; }
}
