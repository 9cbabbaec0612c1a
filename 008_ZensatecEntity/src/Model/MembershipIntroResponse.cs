/*
 * Response carrying a single markdown string alongside the shared ResponseBase fields.
 */
namespace Zensatec.Entity.Model;

public class MembershipIntroResponse : ResponseBase
{
    public string markdown { get; set; }
}
