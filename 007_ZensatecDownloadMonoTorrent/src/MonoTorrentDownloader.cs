/*
 * Wraps one MonoTorrent TorrentManager behind the IDownloader interface. Init loads the .torrent
 * from Url, applies the "Ignore" file list and any extra trackers, builds the manager and restores
 * fast-resume data from the dictionary the engine passes in; the engine then registers that
 * manager. Init must finish before any other member is used, since nearly all of them read
 * TorrentManager. Start, Pause and Stop each capture the state first, await the manager and a
 * tracker announce, then raise StateChanged only if the mapped state really changed. The m_paused
 * flag lets a stopped manager still report Paused.
 */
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
    public class MonoTorrentDownloader : IDownloader
    {
        /// <summary>
        /// Shared with the engine and keyed by the info-hash hex string; Init only reads the entry
        /// for its own torrent.
        /// </summary>
        private readonly BEncodedDictionary m_fastResumeDictionary;
        private readonly List<string> m_trackers;

        public TorrentManager TorrentManager { get; private set; }

        public string Url { get; }
        public string DownloadPath { get; }

        public Dictionary<string, string> Settings { get; }

        public MonoTorrentDownloader(string url, string downloadPath, Dictionary<string, string> settings,
            BEncodedDictionary fastResumeDictionary, List<string> trackers)
        {
            m_fastResumeDictionary = fastResumeDictionary;
            // A null tracker list becomes an empty list, so Init can read Count without a null
            // check.
            this.m_trackers = trackers ?? new List<string>(0);

            Url = url;
            DownloadPath = downloadPath;
            Settings = settings;
        }

        public async Task Init()
        {
            var torrent = await Torrent.LoadAsync(Url).ConfigureAwait(false);

            PriorityPicker picker = null;

            // The setting is a '|'-separated list of zero-based file indexes. For example, "0|3"
            // sets files 0 and 3 to DoNotDownload. Empty entries are dropped, so "0||3" gives the
            // same result. A value of "|" yields no indexes and no picker. A non-numeric entry
            // makes int.Parse throw, and an index past the file count throws on the array access.
            if (Settings != null && Settings.ContainsKey(SettingKeys.IGNORE) && !string.IsNullOrWhiteSpace(Settings[SettingKeys.IGNORE]))
            {
                var indexes = Settings[SettingKeys.IGNORE].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(int.Parse).ToList();

                indexes.ForEach(index => torrent.Files[index].Priority = Priority.DoNotDownload);

                if (indexes.Any())
                {
                    // The priority picker is what makes the DoNotDownload priorities take effect;
                    // it is installed below, once the manager exists.
                    picker = new PriorityPicker(new StandardPicker());
                }
            }

            if (m_trackers.Count > 0)
            {
                foreach (var tracker in m_trackers)
                {
                    // Each extra tracker goes into a tier of its own, appended after the torrent's
                    // own tiers.
                    torrent.AnnounceUrls.Add(new RawTrackerTier{tracker});
                }
            }

            // The start time is taken when Init runs, not when Start is called, and is formatted
            // in the current culture.
            StartTime = DateTime.Now.ToString(CultureInfo.CurrentCulture);

            // The torrent is fully adjusted, with priorities and trackers set, before the manager
            // is built from it.
            TorrentManager = new TorrentManager(torrent, DownloadPath, new TorrentSettings());

            // The lookup uses the same ToHex key that the engine's StopEngine writes, so data
            // saved at shutdown is found on the next run.
            if (m_fastResumeDictionary.ContainsKey(torrent.InfoHash.ToHex()))
            {
                var fastResume =
                    new FastResume((BEncodedDictionary)m_fastResumeDictionary[torrent.InfoHash.ToHex()]);
                TorrentManager.LoadFastResume(fastResume);
            }

            if (picker != null)
            {
                await TorrentManager.ChangePickerAsync(picker).ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            TorrentManager?.Dispose();
        }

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
        /// Set by Pause, cleared by Start and Stop.
        /// </summary>
        private bool m_paused;

        /// <summary>
        /// A paused manager is stopped, but reads as Paused, so the queue does not take it for a
        /// waiting (Stopped) task. Any new TorrentState value throws.
        /// </summary>
        public DownloadState State
        {
            get
            {
                switch (TorrentManager.State)
                {
                    // Pause leaves the manager Stopped with m_paused set, and Start or Stop clears
                    // the flag.
                    case TorrentState.Stopped: return m_paused ? DownloadState.Paused : DownloadState.Stopped;
                    case TorrentState.Paused: return DownloadState.Paused;
                    case TorrentState.Downloading: return DownloadState.Downloading;
                    case TorrentState.Seeding: return DownloadState.Seeding;
                    case TorrentState.Hashing: return DownloadState.Hashing;
                    case TorrentState.Stopping: return DownloadState.Stopping;
                    case TorrentState.Starting: return DownloadState.Starting;
                    case TorrentState.Metadata: return DownloadState.Metadata;
                    case TorrentState.Error: return DownloadState.Error;
                    case TorrentState.Finished: return DownloadState.Seeding;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        public bool InStreaming => false;

        public event EventHandler<DownloadStateChangedEventArgs> StateChanged;

        /// <summary>
        /// The caller passes the state read before its awaited work. NewState is read again here,
        /// so it is the state at the moment the event fires.
        /// </summary>
        private void OnStateChanged(DownloadState oldState)
        {
            if (State != oldState)
            {
                StateChanged?.Invoke(this,
                    new DownloadStateChangedEventArgs { OldState = oldState, NewState = State, Downloader = this });
            }
        }

        public async Task Start(Func<Task<string[]>> getHttpUrlsTask = null)
        {
            var oldState = State;
            // The flag is cleared before starting. If StartAsync throws, a manager that was paused
            // now reads as Stopped.
            m_paused = false;
            await TorrentManager.StartAsync().ConfigureAwait(false);
            await TorrentManager.TrackerManager.Announce().ConfigureAwait(false);
            OnStateChanged(oldState);
        }

        /// <summary>
        /// Pausing stops the manager rather than calling a pause; the state reads as Paused.
        /// </summary>
        public async Task Pause()
        {
            var oldState = State;
            await TorrentManager.StopAsync().ConfigureAwait(false);
            await TorrentManager.TrackerManager.Announce().ConfigureAwait(false);
            // The flag is set only after StopAsync and the announce finish, so while stopping the
            // state reads Stopping or Stopped, not Paused.
            m_paused = true;
            OnStateChanged(oldState);
        }

        public async Task Stop(bool removeFiles)
        {
            var oldState = State;
            m_paused = false;
            await TorrentManager.StopAsync().ConfigureAwait(false);
            await TorrentManager.TrackerManager.Announce().ConfigureAwait(false);
            OnStateChanged(oldState);

            // Files are deleted only after the stop has finished and the event has fired. Each
            // file gets its own try, so one failed delete does not keep the rest from being
            // removed.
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

        public string GetIdentify()
        {
            // This upper-case hex matches the engine's GetIdentify(url) for the same torrent file.
            return TorrentManager.Torrent.InfoHash.ToHex().ToUpperInvariant();
        }

        public List<DownloadingFileInfo> GetFiles()
        {
            int index = 0;
            // The index follows the torrent's file order, the same order the "Ignore" setting
            // uses. A zero-length file counts as complete.
            return TorrentManager.Torrent.Files.Select(file => new DownloadingFileInfo
            {
                FileIndex = index++,
                FileName = file.Path,
                FilePath = file.FullPath,
                FileSize = file.Length,
                Progress = file.Length == 0 ? 1 : (double)file.BytesDownloaded / file.Length
            }).ToList();
        }

        public Dictionary<string, string> GetDownloaderInfo()
        {
            // Both progress entries are raw manager percentages and are not divided by 100 as the
            // Progress property is.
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

        public Task<IHttpStreamer> CreateStreamer(int fileIndex)
        {
            throw new NotSupportedException();
        }

        public Task InitStreaming()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The listed files are skipped, the others downloaded; null downloads every file. The
        /// priorities are set before this returns.
        /// </summary>
        public Task SetIgnoredFiles(int[] ignoredFileIndexes)
        {
            var files = TorrentManager.Torrent.Files;
            for (int i = 0; i < files.Length; i++)
            {
                // Every file is reset, so a file dropped from an earlier ignore list goes back to
                // Normal. For example, [1] on three files gives Normal, DoNotDownload, Normal.
                files[i].Priority = ignoredFileIndexes != null && ignoredFileIndexes.Contains(i)
                    ? Priority.DoNotDownload
                    : Priority.Normal;
            }

            // With a null or empty list no picker change is made, so a picker installed earlier
            // stays in place.
            return ignoredFileIndexes != null && ignoredFileIndexes.Length > 0
                ? TorrentManager.ChangePickerAsync(new PriorityPicker(new StandardPicker()))
                : Task.CompletedTask;
        }

        public Task<List<DownloadingTrackerInfo>> GetTrackerInfo()
        {
            // Index is the tier's position in AnnounceUrls, so all URLs in one tier share an
            // index. new Uri throws if an entry is not an absolute URI.
            return Task.FromResult(TorrentManager.Torrent.AnnounceUrls
                .SelectMany((tier, index) => tier.Select(url => new DownloadingTrackerInfo
                {
                    Index = index,
                    Uri = new Uri(url)
                })).ToList());
        }

        /// <summary>
        /// This holds the pair last passed to SetSpeedLimit, as (download, upload), and starts at
        /// (-1, -1).
        /// </summary>
        private Tuple<int, int> m_speedLimit = Tuple.Create(-1, -1);

        public Task SetSpeedLimit(int download, int upload)
        {
            m_speedLimit = Tuple.Create(download, upload);
            return Task.CompletedTask;
        }

        public Task<Tuple<int, int>> GetSpeedLimit()
        {
            return Task.FromResult(m_speedLimit);
        }

        public Task<DownloadingPeerBasicInfo[]> ExecuteAutoBanPeers()
        {
            return Task.FromResult(new DownloadingPeerBasicInfo[0]);
        }

        public Task DisconnectPeer(string peerIdOrIp)
        {
            return Task.CompletedTask;
        }

        public async Task<List<DownloadingPeerInfo>> GetPeerInfo()
        {
            var peers =await TorrentManager.GetPeersAsync().ConfigureAwait(false);
            // Ip holds the peer's whole Uri as text, not just the address. Both limits are
            // reported as 0.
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
