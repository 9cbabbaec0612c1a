/*
 * Keeps preferences as key/value strings in the LiteDB "preferences" collection, each key being
 * the prefix and key joined by a colon. Set<T> stores strings as they are and serialises other
 * types to JSON through the private string Set, which updates an existing entry in place. Get<T>
 * reverses this and returns the caller's default when the entry is missing or cannot be read as T.
 */
using Zensatec.Cache.LiteEntity;
using LiteDB;
using System;
using System.Globalization;
using System.Text.Json;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace Zensatec.Cache.Accessor.Implementation
{
    public class PreferenceCacheAccessor : IPreferenceCacheAccessor
    {
        public T Get<T>(string prefix, string key, T defaultValue)
        {
            // For example, prefix "ui" and key "theme" become "ui:theme".
            var fullKey = $"{prefix}:{key}";
            return LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<PreferenceLiteEntity>("preferences");
                collection.EnsureIndex(x => x.Key);
                var value = collection.FindOne(x => x.Key == fullKey)?.Value;
                if (value == null)
                {
                    return defaultValue;
                }

                try
                {
                    // Strings go through Convert.ChangeType and other types are JSON-deserialised.
                    // A stored "null" deserialises to null and falls back to defaultValue.
                    return typeof(T) == typeof(string) ? (T) Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : JsonSerializer.Deserialize<T>(value) ?? defaultValue;
                }
                catch
                {
                    // Malformed or mismatched JSON, such as "42" read as bool, returns the default
                    // instead of throwing.
                    return defaultValue;
                }
            });
        }

        private void Set(string prefix, string key, string value)
        {
            var fullKey = $"{prefix}:{key}";
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<PreferenceLiteEntity>("preferences");
                collection.EnsureIndex(x => x.Key);
                // Looking up the existing entry keeps one document per full key; reusing its Id
                // makes Upsert update it, and Time is refreshed on every write.
                var preference = collection.FindOne(x => x.Key == fullKey);
                if (preference == null)
                {
                    collection.Upsert(new PreferenceLiteEntity()
                    {
                        Id = ObjectId.NewObjectId(),
                        Key = fullKey,
                        Value = value,
                        Time = DateTime.Now,
                    });
                }
                else
                {
                    preference.Value = value;
                    preference.Time = DateTime.Now;
                    collection.Upsert(preference);
                }
            });
        }

        public void Set<T>(string prefix, string key, T value)
        {
            if (typeof(T) == typeof(string))
            {
                this.Set(prefix, key, value.ToString());
                return;
            }

            // For example, true is stored as "true" and a list as a JSON array, which Get<T>
            // deserialises again.
            var valueString = JsonSerializer.Serialize(value);
            this.Set(prefix, key, valueString);
        }

        public void DeletePreference(string prefix, string key)
        {
            var fullKey = $"{prefix}:{key}";
            LiteDb.Default.Run(db =>
            {
                var collection = db.GetCollection<PreferenceLiteEntity>("preferences");
                collection.EnsureIndex(x => x.Key);
                // Removes every entry with the full key; an absent key changes nothing.
                collection.DeleteMany(x => x.Key == fullKey);
            });
        }
    }
}
