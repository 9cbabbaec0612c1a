/*
 * Keeps one preference as a string key and string value with a timestamp, so any typed value must
 * be converted to and from a string.
 */
using LiteDB;
using System;

namespace Zensatec.Cache.LiteEntity
{
    public class PreferenceLiteEntity
    {
        public const string CollectionName = "preferences";

        public ObjectId Id { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }

        public DateTime Time { get; set; }
    }
}
