/*
 * Loads and saves one settings object of type T as an XML file named after the type, keeps it in
 * memory, and raises Loaded or Saved after each attempt. Config loads lazily under a lock and runs
 * ValidateValues on every read. Save goes through Config, so values are validated before they are
 * written.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Zensatec.Configuration
{
    public class ConfigurationManager<T> where T : ConfigurationBase, new()
    {
        private readonly string m_filename;

        private T m_config;
        private readonly object m_saveLockObject = new object();
        private readonly object m_lockObject = new object();

        public ConfigurationManager(string startupPath)
        {
            string name = typeof(T).Name;
            // A startupPath of Config with T as AppearanceSettings gives Config joined with
            // AppearanceSettings.xml.
            m_filename = Path.Combine(startupPath, name + ".xml");
        }

        public event EventHandler<ConfigurationRefreshedEventArgs<T>> Saved;
        public event EventHandler<ConfigurationRefreshedEventArgs<T>> Loaded; 

        public T Config
        {
            get
            {
                lock (m_lockObject)
                {
                    if (m_config == null)
                    {
                        Load();
                    }
                    // Runs on every access, not only after a load, so out-of-range values a caller
                    // has assigned are reset on the next read.
                    m_config.ValidateValues();
                    return m_config;
                }
            }
            private set
            {
                m_config = value;
            }
        }

        public void Save()
        {
            if (!Directory.Exists(Path.GetDirectoryName(m_filename)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_filename));
            }

            var serializer = new XmlSerializer(typeof(T));
            // Read before the file is truncated, so settings never loaded are loaded from it first.
            var config = Config;
            lock (m_saveLockObject)
            {
                // FileMode.Create truncates an existing file or creates a new one. The save lock
                // keeps two concurrent saves from writing the same file at once.
                using (var stream = new FileStream(m_filename, FileMode.Create))
                {
                    serializer.Serialize(stream, config);
                }
            }
            Saved?.Invoke(this, new ConfigurationRefreshedEventArgs<T>(m_config));
        }

        public T Load()
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                using (var stream = new FileStream(m_filename, FileMode.Open))
                {
                    m_config = (T)serializer.Deserialize(stream);
                }
            }
            catch
            {
                // Any failure, such as a missing file or malformed XML, is swallowed. A first load
                // falls back to a default-constructed T, while a later failed reload keeps the
                // object already in memory. Loaded is raised either way.
                if (m_config == null)
                {
                    m_config = new T();
                }
            }
            Loaded?.Invoke(this, new ConfigurationRefreshedEventArgs<T>(m_config));
            return m_config;
        }
    }

}
