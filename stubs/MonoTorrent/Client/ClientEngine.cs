// Stands in for MonoTorrent.Client.ClientEngine and its settings: it keeps the registered
// managers and exchanges nothing with peers or trackers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MonoTorrent.Client
{
    public class EngineSettings
    {
        public bool AllowHaveSuppression { get; set; }

        public EncryptionTypes AllowedEncryption { get; set; }

        public int ListenPort { get; set; }

        public bool PreferEncryption { get; set; }

        public string SavePath { get; set; }
    }

    public enum EncryptionTypes
    {
        All
    }

    public class TorrentSettings
    {
    }

    public class ClientEngine : IDisposable
    {
        private readonly List<TorrentManager> m_torrents = new List<TorrentManager>();

        public ClientEngine(EngineSettings settings)
        {
            Settings = settings;
        }

        public EngineSettings Settings { get; }

        public IReadOnlyList<TorrentManager> Torrents
        {
            get
            {
                lock (m_torrents)
                {
                    return m_torrents.ToList();
                }
            }
        }

        /// <summary>
        /// This stub adds a duplicate without complaint, whereas MonoTorrent throws when that
        /// manager or its torrent is already registered.
        /// </summary>
        public Task Register(TorrentManager manager)
        {
            lock (m_torrents)
            {
                m_torrents.Add(manager);
            }

            return Task.CompletedTask;
        }

        public Task Unregister(TorrentManager manager)
        {
            lock (m_torrents)
            {
                m_torrents.Remove(manager);
            }

            return Task.CompletedTask;
        }

        public Task StopAll() => Task.WhenAll(Torrents.Select(manager => manager.StopAsync()));

        public void Dispose()
        {
            lock (m_torrents)
            {
                m_torrents.Clear();
            }
        }
    }
}
