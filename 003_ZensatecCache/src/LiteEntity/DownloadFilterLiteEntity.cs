/*
 * Stores a named list of rule strings, with its last update time, as one LiteDB document.
 */
using LiteDB;
using System;
using System.Collections.Generic;

namespace Zensatec.Cache.LiteEntity
{
    public class DownloadFilterLiteEntity
    {
        public const string CollectionName = "downloadfilters";

        /// <summary>
        /// Public constants are compiled into the code that uses them, so changing a value here
        /// requires rebuilding that code and does not rename FilterName values already stored.
        /// </summary>
        public const string FILTER_NAME_PEERID = "peerid";

        public const string FILTER_NAME_CUSTOM = "custom";

        public const string FILTER_NAME_AUTOBAN = "autoban";

        public const string FILTER_NAME_SHARED = "shared";

        public ObjectId Id { get; set; }

        public string FilterName { get; set; }

        public List<string> Rules { get; set; }

        public DateTime LastUpdate { get; set; }
    }
}
