/*
 * Manages one ClientEngine and the MonoTorrentDownloader objects registered with it. Initialize
 * must run first: it builds the engine from the port and working folder and loads the saved
 * fast-resume dictionary. CreateDownloader reads the tracker file, inits a downloader with that
 * shared dictionary, registers its manager and tracks it in a list guarded by lock(this).
 * StopEngine stops every torrent, writes fresh fast-resume data for the tracked downloaders only,
 * and disposes the engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MonoTorrent;
using MonoTorrent.BEncoding;
using MonoTorrent.Client;

namespace Zensatec.Download.MonoTorrent
{
    public class MonoTorrentEngine : IDownloadEngine
    {
        private ClientEngine m_engine;
        private BEncodedDictionary m_fastResume;
        private string m_fastResumeFile;
        private string m_trackerFile;

        private readonly List<MonoTorrentDownloader> _downloaderList = new List<MonoTorrentDownloader>();

        public EventHandler<PeerBannedEventArgs> PeerBanned { get; set; }
        public IReadOnlyList<string> PeerIdFilter { get; set; }
        public CidrMultiFilter CustomFilter { get; set; }
        public CidrMultiFilter AutoBanFilter { get; set; }
        public CidrMultiFilter SharedFilter { get; set; }

        public void InitializeDownloadEngine(string workingFolder, DownloadEngineSettings settings)
        {
            Initialize(workingFolder, settings);
        }

        public void Initialize(string workingFolder, DownloadEngineSettings settings)
        {
            var engineSettings = new EngineSettings
            {
                AllowHaveSuppression = true,
                AllowedEncryption = EncryptionTypes.All,
                ListenPort = settings.Port,
                PreferEncryption = true,
                SavePath = Path.Combine(workingFolder, "Torrents"),
            };

            m_trackerFile = Path.Combine(workingFolder, "tracker.txt");

            m_engine = new ClientEngine(engineSettings);
            // An empty dictionary is used when no FastResume file exists yet, so downloaders can
            // always look up entries.
            m_fastResume = new BEncodedDictionary();
            m_fastResumeFile = Path.Combine(workingFolder, "FastResume");
            if (File.Exists(m_fastResumeFile))
            {
                using (var f = File.OpenRead(m_fastResumeFile))
                {
                    m_fastResume = BEncodedValue.Decode<BEncodedDictionary>(f);
                }
            }
        }

        public async Task<IDownloader> CreateDownloader(string url, string downloadPath,
            Dictionary<string, string> settings, bool createStreamer = false)
        {
            // The tracker file is read again on each call. Only lines starting with "http", "tcp"
            // or "udp" are kept, compared case-sensitively, so "https" lines match "http".
            var trackers = File.Exists(m_trackerFile)
                ? File.ReadAllLines(m_trackerFile).Where(l => l.StartsWith("http") || l.StartsWith("tcp")
                                                                                  || l.StartsWith("udp")).ToList()
                : new List<string>(0);
            MonoTorrentDownloader downloader = new MonoTorrentDownloader(url, downloadPath, settings, m_fastResume,
                trackers);

            // Init must run before Register, because it is what creates the TorrentManager being
            // registered.
            await downloader.Init().ConfigureAwait(false);

            await m_engine.Register(downloader.TorrentManager).ConfigureAwait(false);

            // The list is locked because downloaders may be created, removed and listed
            // concurrently.
            lock (this)
            {
                _downloaderList.Add(downloader);
            }

            return downloader;
        }

        public bool CheckValid(string url)
        {
            return !string.IsNullOrWhiteSpace(url)
                   && url.EndsWith(".torrent", StringComparison.InvariantCultureIgnoreCase) && File.Exists(url);
        }

        public string GetIdentify(string url)
        {
            var torrent = Torrent.Load(url);
            return torrent.InfoHash.ToHex().ToUpperInvariant();
        }

        public async Task UnRegister(IDownloader downloader)
        {
            // Downloaders of any other type are ignored without error.
            if (!(downloader is MonoTorrentDownloader torrentDownloader))
            {
                return;
            }

            lock (this)
            {
                if (_downloaderList.Contains(torrentDownloader))
                {
                    _downloaderList.Remove(torrentDownloader);
                }
            }

            // The downloader is removed from the list first, so StopEngine no longer saves
            // fast-resume data for it; then it is unregistered and disposed.
            await m_engine.Unregister(torrentDownloader.TorrentManager).ConfigureAwait(false);
            torrentDownloader.Dispose();
        }

        public TorrentInfo LoadTorrent(string torrentFile)
        {
            Torrent torrent = Torrent.Load(torrentFile);
            List<TorrentFile> files = new List<TorrentFile>();
            // The file indexes match the ones the "Ignore" setting and GetFiles use.
            for (int i = 0; i < torrent.Files.Length; i++)
            {
                var file = torrent.Files[i];
                files.Add(new TorrentFile
                {
                    FileIndex = i,
                    FilePathName = file.FullPath,
                    FileSize = file.Length
                });
            }

            return new TorrentInfo
            {
                InfoHash = torrent.InfoHash.ToHex().ToUpperInvariant(),
                Name = torrent.Name,
                Publisher = torrent.Publisher,
                TorrentFiles = files.ToArray()
            };
        }

        public Task<bool> DownloadInfoHashToTorrent(string infoHash, string torrentFile)
        {
            throw new NotSupportedException();
        }

        public Task ParseMagnetFromDht(string magnetUri, string torrentFilePath, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task SetSpeedLimit(int download, int upload)
        {
            return Task.CompletedTask;
        }

        public string GetStatus()
        {
            lock (this)
            {
                return string.Join(Environment.NewLine,
                    _downloaderList.Select(d => $"{d.GetIdentify()} {d.Title}: {d.State}"));
            }
        }

        public async Task StopEngine()
        {
            // Every torrent is stopped before its fast-resume data is taken.
            await m_engine.StopAll().ConfigureAwait(false);
            var dictionary = new BEncodedDictionary();
            lock (this)
            {
                foreach (var downloader in _downloaderList)
                {
                    // The file is rebuilt only from downloaders still registered, so entries read
                    // at Initialize for any other torrent are not written back.
                    dictionary.Add(downloader.TorrentManager.Torrent.InfoHash.ToHex(),
                        downloader.TorrentManager.SaveFastResume().Encode());
                }

                _downloaderList.Clear();
            }

            File.WriteAllBytes(m_fastResumeFile, dictionary.Encode());
            // After disposal, Initialize must run again before new downloaders are created.
            m_engine.Dispose();
        }

        public bool SupportStream { get; }
    }
}
