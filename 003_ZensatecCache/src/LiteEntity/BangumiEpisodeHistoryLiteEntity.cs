/*
 * Stores one user's episode history for one anime as a single LiteDB document, with the episode
 * list embedded in it rather than kept in a separate collection.
 */
using LiteDB;
using System.Collections.Generic;

namespace Zensatec.Cache.LiteEntity
{
    public class BangumiEpisodeHistoryLiteEntity
    {
        public const string CollectionName = "bangumiepisodehistories";

        public ObjectId Id { get; set; }

        public string Key { get; set; }

        public int UserId { get; set; }

        public int AnimeId { get; set; }

        public List<BangumiEpisodeLiteEntity> Episodes { get; set; }
    }
}
