/*
 * Response that adds an optional array of favorite items to ResponseBase.
 */
namespace Zensatec.Entity.Model
{
    public class UserFavoriteResponse : ResponseBase
    {
        public UserFavoriteItem[]? favorites { get; set; }
    }
}
