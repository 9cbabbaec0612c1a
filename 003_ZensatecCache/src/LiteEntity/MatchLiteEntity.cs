/*
 * Plain LiteDB document linking one local file, given by its hash, name and path, to a matched
 * episode's id and titles, plus an integer type and a shift value.
 */
using LiteDB;

namespace Zensatec.Cache.LiteEntity
{
    /// <summary>
    /// File-to-episode match in the "matches" collection.
    /// </summary>
    public class MatchLiteEntity
    {
        public const string CollectionName = "matches";

        public ObjectId Id { get; set; }

        public string FileHash { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public long EpisodeId { get; set; }

        public string AnimeTitle { get; set; }

        public string EpisodeTitle { get; set; }

        public int Type { get; set; }

        public double Shift { get; set; }
    }
}
