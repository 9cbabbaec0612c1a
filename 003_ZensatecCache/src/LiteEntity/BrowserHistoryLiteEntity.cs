/*
 * Represents one browser history entry with a name, URL and time; it has the favorite entity's
 * shape but its own collection name constant.
 */
using LiteDB;
using System;

namespace Zensatec.Cache.LiteEntity
{
    public class BrowserHistoryLiteEntity
    {
        public const string CollectionName = "browserhistories";

        public ObjectId Id { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }

        public DateTime Time { get; set; }
    }
}
