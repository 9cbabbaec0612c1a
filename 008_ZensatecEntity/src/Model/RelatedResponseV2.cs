/*
 * Response carrying an array of RelatedItemV2 entries alongside the shared ResponseBase fields.
 */
namespace Zensatec.Entity.Model;

public class RelatedResponseV2 : ResponseBase
{
    public RelatedItemV2[] relateds { get; set; }
}
