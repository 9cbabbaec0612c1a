/*
 * Stores a named playlist with a default flag, a creation time and an embedded list of file
 * strings; its Guid Id maps to _id, and LiteDB fills an empty Guid on insert.
 */
using LiteDB;
using System;
using System.Collections.Generic;

namespace Zensatec.Cache.LiteEntity
{
    public class PlayListLiteEntity
    {
        public const string CollectionName = "playlists";

        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public DateTime CreateTime { get; set; }

        public List<string> Files { get; set; }
    }
}
