using LiteDB;
using System;

namespace Zensatec.Cache.LiteEntity
{
    /// <summary>
    /// Media opened in the browser, one record per view, in the "browsermediahistories" collection.
    /// </summary>
    public class BrowserMediaHistoryLiteEntity
    {
        public const string CollectionName = "browsermediahistories";

        public ObjectId Id { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }

        public string Type { get; set; }

        public DateTime Time { get; set; }

        public int UserId { get; set; }

        public bool IsMember { get; set; }
    }
}
