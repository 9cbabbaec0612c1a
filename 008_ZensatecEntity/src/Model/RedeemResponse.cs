/*
 * Response returning a UserPrivileges object alongside the shared ResponseBase fields.
 */
namespace Zensatec.Entity.Model;

public class RedeemResponse:ResponseBase
{
    /// <summary>
    /// 到期时间
    /// </summary>
    public UserPrivileges privilege { get; set; }

}
