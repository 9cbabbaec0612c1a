/*
 * Stores each cache entry as its own XML file, named by the entry's key, inside a folder named
 * after T under the startup path. Writes stamp the current local time and overwrite any existing
 * file for that key. Reads scrub control characters and hex character references before
 * deserializing. Most file errors are swallowed, so callers see missing entries rather than
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Torlatro.Cache
{
    public class DirectoryCacheManager<T> : ICacheManager<T> where T : CacheEntity, new()
    {
        private readonly string m_startupFolder;
        private readonly XmlSerializer m_serializer = new XmlSerializer(typeof(T));
        public DirectoryCacheManager(string startupPath)
        {
            // The folder is not created here. Serialize creates it on first write, and readers
            // treat a missing folder as empty. Example: combining "cache" with a type named Note
            // gives the folder cache/Note, using the platform separator.
            m_startupFolder = Path.Combine(startupPath, typeof(T).Name);
        }

        #region Implementation of ICacheManager<T>

        public IEnumerable<T> CacheEntities
        {
            get
            {
                // Lazy iterator: no file is touched until the caller enumerates, and files are
                // then read one at a time.
                if (!Directory.Exists(m_startupFolder)) { yield break; }
                var entities = Directory.EnumerateFiles(m_startupFolder);
                foreach (var entity in entities)
                {
                    T en;
                    try
                    {
                        en = Deserialize(entity);
                    }
                    catch
                    {
                        // A file that fails to read or parse is skipped but, unlike in QueryCache,
                        // not deleted.
                        continue;
                    }

                    yield return en;
                }
            }
        }

        public void AddCache(T entity)
        {
            // Blank or whitespace keys are ignored. The key is used directly as the file name, so
            // saving the same key again replaces the earlier entry.
            if (string.IsNullOrWhiteSpace(entity.Key)) { return; }
            var path = Path.Combine(m_startupFolder, entity.Key);
            try
            {
                // Sets LastEditTime on the caller's own object before writing, so the caller sees
                // the stamp too. Any write failure is silently dropped.
                entity.LastEditTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                Serialize(path, entity);
            }
            catch
            {
            }
        }

        public void RemoveCache(T newItem)
        {
            RemoveCache(newItem.Key);
        }

        public void RemoveCache(string key)
        {
            var path = Path.Combine(m_startupFolder, key);
            // A missing file is a no-op, and delete failures are ignored.
            if (!File.Exists(path)) { return; }
            try
            {
                File.Delete(path);
            }
            catch { }
        }

        public void RemoveAll()
        {
            try
            {
                // Recursive delete removes the whole type folder together with any other files in
                // it.
                Directory.Delete(m_startupFolder, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns at most one element because each key maps to one file. An empty array means the
        /// entry is absent or unreadable.
        /// </summary>
        public T[] QueryCache(string key)
        {
            var path = Path.Combine(m_startupFolder, key);
            if (File.Exists(path))
            {
                try
                {
                    return new[] { Deserialize(path) };
                }
                catch
                {
                    // An unparseable file is removed, so later queries return empty without trying
                    // to parse it again.
                    File.Delete(path);
                }
            }

            return new T[0];
        }

        private T Deserialize(string path)
        {
            var serializer = new XmlSerializer(typeof(T));
            var text = File.ReadAllText(path);
            var sb = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                int chardec = c;
                // Control characters other than tab (9), line feed (10) and carriage return (13)
                // become spaces, since XML 1.0 does not allow them in content. 32 is the space
                // itself.
                if ((chardec >= 0 && chardec <= 8) || (chardec >= 11 && chardec <= 12) || (chardec >= 14 && chardec <= 32))
                {
                    sb.Append(" ");
                }
                else
                {
                    sb.Append(c);
                }
            }
            // Hex character references such as &#x1; are removed entirely, because they could
            // encode the same disallowed characters. Every such reference is removed, whatever its
            // value.
            using (var stream = new StringReader(Regex.Replace(sb.ToString(), @"&#x[0-9a-f]+;", "", RegexOptions.IgnoreCase)))
            {
                var result = (T)serializer.Deserialize(stream);
                // Files saved without a timestamp fall back to the file's last write time,
                // formatted the same way as in AddCache.
                if (!ReferenceEquals(result, null) && (string.IsNullOrWhiteSpace(result.LastEditTime)))
                {
                    result.LastEditTime = new FileInfo(path).LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                }

                return result;
            }
        }

        private void Serialize(string path, T entity)
        {
            var dir = Path.GetDirectoryName(path);
            if (dir != null && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // FileMode.Create truncates an existing file, so a shorter entry leaves no trailing
            // bytes from the old one.
            using (var fileStream = new FileStream(path, FileMode.Create))
            {
                m_serializer.Serialize(fileStream, entity);
            }
        }

        #endregion
    }
}
