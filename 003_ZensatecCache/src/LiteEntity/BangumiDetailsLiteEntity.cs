/*
 * Defines the LiteDB document shape for cached bangumi details: one top-level class plus small
 * nested classes that LiteDB stores as embedded documents and arrays inside each details document.
 * BangumiDetailsLiteEntity extends BangumiIntroLiteEntity, so the intro fields sit at the top
 * level of the same document. The intro class is reused for the Relateds and Similars arrays.
 */
using LiteDB;
using System;
using System.Collections.Generic;

namespace Zensatec.Cache.LiteEntity
{
    public class BangumiDetailsLiteEntity : BangumiIntroLiteEntity
    {
        public const string CollectionName = "bangumis";

        /// <summary>
        /// Under LiteDB's default mapping, a property named Id becomes the document _id, and an
        /// empty ObjectId gets a new value on insert.
        /// </summary>
        public ObjectId Id { get; set; }

        public DateTime LastUpdate { get; set; }

        public int Type { get; set; }

        public string TypeDescription { get; set; }

        public BangumiTitleLiteEntity[] Titles { get; set; }

        public BangumiEpisodeLiteEntity[] Episodes { get; set; }

        public int EpisodeTotal { get; set; }

        public string Summary { get; set; }

        public string Intro { get; set; }

        public string[] Metadata { get; set; }

        public string BangumiUrl { get; set; }

        public int UserRating { get; set; }

        /// <summary>
        /// The dictionary is stored as an embedded document whose field names are its keys.
        /// </summary>
        public Dictionary<string, decimal> RatingDetails { get; set; }

        /// <summary>
        /// These entries are embedded copies, not references to other documents, so they do not
        /// change when the bangumis they describe are updated.
        /// </summary>
        public BangumiIntroLiteEntity[] Relateds { get; set; }

        public BangumiIntroLiteEntity[] Similars { get; set; }

        public BangumiTagLiteEntity[] Tags { get; set; }

        public BangumiOnlineDatabaseLiteEntity[] OnlineDatabases { get; set; }
    }

    public class BangumiIntroLiteEntity
    {
        public int AnimeId { get; set; }

        public string BangumiId { get; set; }

        public string AnimeTitle { get; set; }

        public string ImageUrl { get; set; }

        public string SearchKeyword { get; set; }

        public bool IsOnAir { get; set; }

        public int AirDay { get; set; }

        public decimal Rating { get; set; }
    }

    public class BangumiTitleLiteEntity
    {
        public string Language { get; set; }

        public string Title { get; set; }
    }

    public class BangumiEpisodeLiteEntity
    {
        public long EpisodeId { get; set; }

        public string EpisodeTitle { get; set; }

        public DateTime? LastWatched { get; set; }

        public DateTime? AirDate { get; set; }
    }

    public class BangumiTagLiteEntity
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int Count { get; set; }
    }

    public class BangumiOnlineDatabaseLiteEntity
    {
        public string Name { get; set; }

        public string Url { get; set; }
    }
}
