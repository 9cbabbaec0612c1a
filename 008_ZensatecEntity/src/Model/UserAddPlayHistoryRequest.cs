/*
 * Holds a list of episode ids and a rating, and addToFavorite is true unless it is set otherwise.
 */
namespace Zensatec.Entity.Model
{
    public class UserAddPlayHistoryRequest
    {
        public bool addToFavorite { get; set; } = true;

        public long[] episodeIdList { get; set; }

        public int rating { get; set; }
    }
}
