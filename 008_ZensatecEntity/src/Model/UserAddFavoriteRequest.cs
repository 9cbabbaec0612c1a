/*
 * Data for adding a favorite anime, where favoriteStatus is nullable and can be left out, unlike
 * rating.
 */
namespace Zensatec.Entity.Model
{
    public class UserAddFavoriteRequest
    {
        public int animeId { get; set; }

        public FavoriteStatus? favoriteStatus { get; set; }

        public int rating { get; set; }

        public string comment { get; set; }
    }
}
