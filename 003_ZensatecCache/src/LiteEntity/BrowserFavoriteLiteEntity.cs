/*
 * Represents a saved browser favorite with a name, URL and time, stored as a flat LiteDB document
 * with a generated ObjectId.
 */
using LiteDB;
using System;

namespace Zensatec.Cache.LiteEntity
{
    public class BrowserFavoriteLiteEntity
    {
        public const string CollectionName = "browserfavorites";

        public ObjectId Id { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }

        public DateTime Time { get; set; }
    }
}
