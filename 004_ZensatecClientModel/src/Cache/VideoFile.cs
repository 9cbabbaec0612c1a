/*
 * Library record of one video that extends LibraryFile with a Guid, the matched anime and episode
 * ids and titles, a thumbnail path, rating, size, flags and several timestamps.
 */
using System;

namespace Zensatec.ClientModel.Cache
{
    /// <summary>
    /// A video of the library with its match, thumbnail and play data.
    /// </summary>
    public class VideoFile : LibraryFile
    {
        public Guid Id { get; set; }

        public string AnimeTitle { get; set; }

        public string EpisodeTitle { get; set; }

        public string ImageFilePath { get; set; }

        public DateTime Created { get; set; }

        public int Rate { get; set; }

        /// <summary>
        /// Nullable, unlike Created and LastMatch, so an unset time is null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? LastPlay { get; set; }

        public long Size { get; set; }

        public bool IsStandalone { get; set; }

        public bool IsScanned { get; set; }

        public int AnimeId { get; set; }

        public long EpisodeId { get; set; }

        public GroupingMetadata GroupingMetadata { get; set; }

        public DateTime LastMatch { get; set; }

        public DateTime? LastThumbnail { get; set; }
    }
}
