/*
 * Stores playback state for a recently played file: its path and hash, the last play time, the
 * exit time and position as floats, and the preferred and additional subtitles.
 */
using LiteDB;
using System;
using System.Collections.Generic;

namespace Zensatec.Cache.LiteEntity
{
    public class RecentPlayLiteEntity
    {
        public const string CollectionName = "recentplays";

        public ObjectId Id { get; set; }

        public string FilePath { get; set; }

        public string FileHash { get; set; }

        public DateTime LastPlay { get; set; }

        public float ExitTime { get; set; }

        public float Position { get; set; }

        public string PreferSubtitle { get; set; }

        public List<string> AdditionalSubtitles { get; set; }
    }
}
