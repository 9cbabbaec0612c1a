/*
 * Response type with no members beyond those it inherits from ResponseBase.
 */
namespace Zensatec.Entity.Model
{
    public class UserAddPlayHistoryResponse : ResponseBase
    {
    }
}
