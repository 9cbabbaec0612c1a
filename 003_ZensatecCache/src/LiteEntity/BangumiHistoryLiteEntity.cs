/*
 * Holds one user's history record for one anime as a LiteDB document: favorite flag and status,
 * rating, comment, last watched time and watched episode count.
 */
using LiteDB;
using System;

namespace Zensatec.Cache.LiteEntity
{
    public class BangumiHistoryLiteEntity
    {
        public const string CollectionName = "bangumihistories";

        public ObjectId Id { get; set; }

        public string Key { get; set; }

        public int UserId { get; set; }

        public int AnimeId { get; set; }

        public bool IsFavorited { get; set; }

        public decimal Rating { get; set; }

        /// <summary>
        /// Nullable, so a stored null stays distinct from every status number.
        /// </summary>
        public int? FavoriteStatus { get; set; }

        public string Comment { get; set; }

        public DateTime? LastWatched { get; set; }

        public int EpisodeWatched { get; set; }
    }
}
