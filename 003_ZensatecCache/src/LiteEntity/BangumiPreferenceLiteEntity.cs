/*
 * Stores a custom title and search keyword for an anime as a flat LiteDB document, linked to the
 * anime only through AnimeId.
 */
using LiteDB;

namespace Zensatec.Cache.LiteEntity
{
    public class BangumiPreferenceLiteEntity
    {
        public const string CollectionName = "bangumipreferences";

        public ObjectId Id { get; set; }

        public int AnimeId { get; set; }

        public string CustomTitle { get; set; }

        public string CustomSearchKeyword { get; set; }
    }
}
