/*
 * Records one media file in the library as a flat LiteDB document: its FileId and Hash, its name
 * and path, the anime and episode it is matched to, its size, and times for creation, matching,
 * inclusion, playing and thumbnailing.
 */
using System;
using LiteDB;

namespace Zensatec.Cache.LiteEntity
{
    public class LibraryFileLiteEntity
    {
        public const string CollectionName = "libraryfiles";

        public ObjectId Id { get; set; }

        public Guid FileId { get; set; }

        public string Hash { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public int AnimeId { get; set; }

        public long EpisodeId { get; set; }

        public string AnimeTitle { get; set; }

        public string EpisodeTitle { get; set; }

        public long Size { get; set; }

        public int Rate { get; set; }

        public bool IsStandalone { get; set; }

        public DateTime Created { get; set; }

        public DateTime LastMatch { get; set; }

        public DateTime IncludeTime { get; set; }

        /// <summary>
        /// The nullable times and Duration can be stored as null. The non-nullable DateTime fields
        /// default to DateTime.MinValue when they are not set.
        /// </summary>
        public DateTime? LastPlay { get; set; }

        public DateTime? LastThumbnail { get; set; }

        public int ThumbFailed { get; set; }

        public int? Duration { get; set; }
    }
}
