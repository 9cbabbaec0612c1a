using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MonoTorrent;
using MonoTorrent.BEncoding;
using MonoTorrent.Client;
using MonoTorrent.Client.PiecePicking;

namespace Zensatec.Download.MonoTorrent
{
    /// <summary>
    /// Wraps one torrent. Init must complete before any property or method that reads
    /// TorrentManager is used.
    /// </summary>
    public class MonoTorrentDownloader : IDownloader
    {
        private readonly BEncodedDictionary m_fastResumeDictionary;
        private readonly List<string> m_trackers;

        public TorrentManager TorrentManager { get; private set; }

        public string Url { get; }
        public string DownloadPath { get; }

        public Dictionary<string, string> Settings { get; }

        /// <summary>
        /// The fast-resume dictionary is shared with the engine and only read here. A null tracker
        /// list is replaced with an empty one.
        /// </summary>
        public MonoTorrentDownloader(string url, string downloadPath, Dictionary<string, string> settings,
            BEncodedDictionary fastResumeDictionary, List<string> trackers)
        {
            m_fastResumeDictionary = fastResumeDictionary;
            this.m_trackers = trackers ?? new List<string>(0);

            Url = url;
            DownloadPath = downloadPath;
            Settings = settings;
        }

        public async Task Init()
        {
            var torrent = await Torrent.LoadAsync(Url);

            PriorityPicker picker = null;

            // "Ignore" holds zero-based file indexes separated by '|', for example "0|3" skips the
            // first and fourth files. A non-numeric entry makes int.Parse throw, and an index past
            // the file count throws too.
            if (Settings != null && Settings.ContainsKey("Ignore") && !string.IsNullOrWhiteSpace(Settings["Ignore"]))
            {
                var indexes = Settings["Ignore"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(int.Parse).ToList();

                indexes.ForEach(index => torrent.Files[index].Priority = Priority.DoNotDownload);

                // The priority picker is only swapped in when at least one file is skipped, so
                // DoNotDownload is honoured.
                if (indexes.Any())
                {
                    picker = new PriorityPicker(new StandardPicker());
                }
            }

            if (m_trackers.Count > 0)
            {
                foreach (var tracker in m_trackers)
                {
                    // Each extra tracker goes into its own tier, so every one is announced to
                    // independently.
                    torrent.AnnounceUrls.Add(new RawTrackerTier{tracker});
                }
            }

            StartTime = DateTime.Now.ToString(CultureInfo.CurrentCulture);

            TorrentManager = new TorrentManager(torrent, DownloadPath, new TorrentSettings());

            // Resume data is keyed by the lowercase-or-as-is hex from ToHex, the same form
            // StopEngine writes. The key must not be upper-cased here.
            if (m_fastResumeDictionary.ContainsKey(torrent.InfoHash.ToHex()))
            {
                var fastResume =
                    new FastResume((BEncodedDictionary)m_fastResumeDictionary[torrent.InfoHash.ToHex()]);
                TorrentManager.LoadFastResume(fastResume);
            }

            // The picker is changed only after the manager exists and fast resume has been loaded.
            if (picker != null)
            {
                await TorrentManager.ChangePickerAsync(picker);
            }
        }

        public void Dispose()
        {
            TorrentManager?.Dispose();
        }

        /// <summary>
        /// This property and the others below throw NullReferenceException until Init has run.
        /// </summary>
        public string Title => TorrentManager.Torrent.Name;

        public string LocalPath => TorrentManager.SavePath;

        /// <summary>
        /// 下载速度（byte）
        /// </summary>
        public int DownloadSpeed => (int)TorrentManager.Monitor.DownloadSpeed;

        /// <summary>
        /// 上传速度（byte）
        /// </summary>
        public int UploadSpeed => (int)TorrentManager.Monitor.UploadSpeed;

        /// <summary>
        /// 已下载（选中Byte）
        /// </summary>
        public long TotalDownloaded => TorrentManager.Monitor.DataBytesDownloaded;

        /// <summary>
        /// 总长度（选中Byte）
        /// </summary>
        public long TotalLength => TorrentManager.Torrent.Size;

        /// <summary>
        /// 已上传Byte
        /// </summary>
        public long TotalUploaded => TorrentManager.Monitor.DataBytesUploaded;

        /// <summary>
        /// 百分比（0-1）
        /// </summary>
        public double Progress => TorrentManager.PartialProgress / 100d;

        public string StartTime { get; private set; }

        /// <summary>
        /// Stopped maps to Unknown. Stopping is reported as Starting. Any new TorrentState value
        /// throws.
        /// </summary>
        public DownloadState State
        {
            get
            {
                switch (TorrentManager.State)
                {
                    case TorrentState.Stopped: return DownloadState.Unknown;
                    case TorrentState.Paused: return DownloadState.Pause;
                    case TorrentState.Downloading: return DownloadState.Downloading;
                    case TorrentState.Seeding: return DownloadState.Seeding;
                    case TorrentState.Hashing: return DownloadState.Checking;
                    case TorrentState.Stopping:
                    case TorrentState.Starting: return DownloadState.Starting;
                    case TorrentState.Metadata: return DownloadState.FetchingMetadata;
                    case TorrentState.Error: return DownloadState.Error;
                    case TorrentState.Finished: return DownloadState.Finish;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }
        /// <summary>
        /// getHttpUrlsTask is accepted for the interface but never used. The announce runs right
        /// after start so peers are requested at once.
        /// </summary>
        public async Task Start(Func<Task<string[]>> getHttpUrlsTask = null)
        {
            await TorrentManager.StartAsync();
            await TorrentManager.TrackerManager.Announce();
        }

        /// <summary>
        /// Pausing stops the manager rather than calling a pause, so the state becomes Stopped,
        /// which reports as Unknown.
        /// </summary>
        public async Task Pause()
        {
            await TorrentManager.StopAsync();
            await TorrentManager.TrackerManager.Announce();
        }

        public async Task Stop(bool removeFiles)
        {
            await TorrentManager.StopAsync();
            await TorrentManager.TrackerManager.Announce();

            // Deletion runs after StopAsync so the files are no longer held open. Each failure is
            // swallowed so the remaining files are still tried. Directories are left in place.
            if (removeFiles)
            {
                foreach (var torrentFile in TorrentManager.Torrent.Files)
                {
                    try
                    {
                        File.Delete(torrentFile.FullPath);
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// Upper-cased for callers; this differs from the hex key used in the fast-resume file.
        /// </summary>
        public string GetIdentify()
        {
            return TorrentManager.Torrent.InfoHash.ToHex().ToUpperInvariant();
        }

        public List<DownloadingFileInfo> GetFiles()
        {
            int index = 0;
            // The index follows the torrent's file order, the same order the "Ignore" setting
            // uses. A zero-length file gives NaN progress, because 0/0 in double is NaN.
            return TorrentManager.Torrent.Files.Select(file => new DownloadingFileInfo
            {
                FileIndex = index++,
                FileName = file.Path,
                FilePath = file.FullPath,
                FileSize = file.Length,
                Progress = (double)file.BytesDownloaded / file.Length
            }).ToList();
        }

        public Dictionary<string, string> GetDownloaderInfo()
        {
            // The keys are display labels shown to the user. PartialProgress counts only the
            // selected files, while Progress counts the whole torrent, both from 0 to 100.
            return new Dictionary<string, string>
            {
                {"InfoHash", TorrentManager.Torrent.InfoHash.ToHex()},
                {"目录", TorrentManager.SavePath},
                {
                    "进度（选中）",
                    TorrentManager.PartialProgress.ToString(CultureInfo.CurrentUICulture)
                },
                {
                    "进度（整体）",
                    TorrentManager.Progress.ToString(CultureInfo.CurrentUICulture)
                },
                {"已下载（Byte）", TorrentManager.Monitor.DataBytesDownloaded.ToString()},
                {"已上传（Byte）", TorrentManager.Monitor.DataBytesUploaded.ToString()},
                {"连接数", TorrentManager.OpenConnections.ToString()},
            };
        }

        public IStreamer GetStreamer(int fileIndex)
        {
            throw new NotSupportedException();
        }

        public void SetIgnoredFiles(int[] ignoredFileIndexes)
        {
        }

        public async Task<List<DownloadingPeerInfo>> GetPeerInfo()
        {
            var peers =await TorrentManager.GetPeersAsync();
            return peers.Select(p => new DownloadingPeerInfo
            {
                Ip = p.Uri.ToString(),
                Client = p.ClientApp.ToString(),
                ConnectionType = DownloadingConnectionType.Unknown,
                DownloadedBytes = (ulong)p.Monitor.DataBytesDownloaded,
                DownloadLimit = 0,
                DownloadSpeed = (int)p.Monitor.DownloadSpeed,
                UploadedBytes = (ulong)p.Monitor.DataBytesUploaded,
                UploadLimit = 0,
                UploadSpeed = (int)p.Monitor.UploadSpeed,
            }).ToList();
        }
    }
}
