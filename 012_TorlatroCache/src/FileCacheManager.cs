/*
 * Keeps every entry of type T in memory and mirrors it to one XML file named after T, with
 * CacheEntities<T> as the root. The constructor loads the file once, and each add or remove then
 * rewrites the whole file. Keys are compared ignoring case under the current culture, and
 * duplicates are allowed unless key uniqueness is requested. The class is marked obsolete with the
 * error flag set, so any reference to it fails to compile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Torlatro.Cache
{
    [Obsolete("This class is obsoleted, please use DirectoryCacheManager<T> instead.", true)]
    public class FileCacheManager<T> : ICacheManager<T> where T : CacheEntity, new()
    {
        /// <summary>
        /// Never null after construction, because LoadCache assigns an empty set when the file is
        /// missing or unreadable.
        /// </summary>
        private CacheEntities<T> m_entities;

        /// <summary>
        /// When true, AddCache replaces existing entries with a matching key instead of appending
        /// alongside them.
        /// </summary>
        private readonly bool m_isKeyUnique;
        private readonly string m_filename;

        public FileCacheManager(string startupPath, bool isKeyUnique = false)
        {
            // The same path DirectoryCacheManager uses as a folder. Here it names a single file.
            m_filename = Path.Combine(startupPath, typeof(T).Name);
            m_isKeyUnique = isKeyUnique;
            LoadCache();
        }

        private void LoadCache()
        {
            if (!File.Exists(m_filename))
            {
                m_entities = new CacheEntities<T>();
                return;
            }

            try
            {
                var serializer = new XmlSerializer(typeof(CacheEntities<T>));
                var text = File.ReadAllText(m_filename);
                var sb = new StringBuilder(text.Length);
                foreach (var c in text)
                {
                    int chardec = c;
                    // Same control-character scrub as DirectoryCacheManager, but hex character
                    // references are left in place.
                    if ((chardec >= 0 && chardec <= 8) || (chardec >= 11 && chardec <= 12) || (chardec >= 14 && chardec <= 32))
                    {
                        sb.Append(' ');
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(sb.ToString())))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    m_entities = (CacheEntities<T>)serializer.Deserialize(stream);
                }
            }
            catch
            {
                // Any read or parse failure starts from an empty set, and the next write
                // overwrites the old file.
                m_entities = new CacheEntities<T>();
            }
        }

        private void PersistCache()
        {
            if (m_entities == null)
            {
                return;
            }

            var dirname = Path.GetDirectoryName(m_filename);
            if (!Directory.Exists(dirname))
            {
                Directory.CreateDirectory(dirname);
            }

            var serializer = new XmlSerializer(typeof(CacheEntities<T>));
            using (var fileStream = new FileStream(m_filename, FileMode.Create))
            {
                serializer.Serialize(fileStream, m_entities);
            }
        }

        #region Implementation of ICacheManager<T>

        public IEnumerable<T> CacheEntities
        {
            get
            {
                // Returns the live list, so adding or removing while a caller enumerates it
                // throws.
                return m_entities.Entities;
            }
        }

        public void AddCache(T newItem)
        {
            if (string.IsNullOrWhiteSpace(newItem.Key)) { return; }
            newItem.LastEditTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            if (m_isKeyUnique)
            {
                // Example with uniqueness on: stored keys "A" and "a" both match a new key "A", so
                // both are dropped and the new item is appended once.
                m_entities.Entities.RemoveAll(e => e.Key.Equals(newItem.Key, StringComparison.CurrentCultureIgnoreCase));
                m_entities.Entities.Add(newItem);
            }
            else
            {
                m_entities.Entities.Add(newItem);
            }
            PersistCache();
        }

        public void RemoveCache(T newItem)
        {
            // List.Remove uses T's Equals. CacheEntity does not override it, so unless T does,
            // only the same object instance is removed, and only its first occurrence.
            m_entities.Entities.Remove(newItem);
            PersistCache();
        }

        public void RemoveCache(string key)
        {
            m_entities.Entities.RemoveAll(e => e.Key.Equals(key, StringComparison.CurrentCultureIgnoreCase));
            PersistCache();
        }

        public void RemoveAll()
        {
            try
            {
                // Clears memory and deletes the file without calling PersistCache. A later add
                // recreates the file.
                m_entities.Entities.Clear();
                File.Delete(m_filename);
            }
            catch
            {
            }
        }

        public T[] QueryCache(string key)
        {
            // May return several entries, in insertion order, when keys are not kept unique.
            return m_entities.Entities.FindAll(e => e.Key.Equals(key, StringComparison.CurrentCultureIgnoreCase)).ToArray();
        }

        #endregion
    }
}
