// Stands in for MonoTorrent.Client.TorrentManager: the state of one torrent (start, stop, file
// priorities, progress from the bytes on disk); it connects to no peer and no tracker.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MonoTorrent.Client.PiecePicking;

namespace MonoTorrent.Client
{
    public enum TorrentState
    {
        Stopped,
        Paused,
        Downloading,
        Seeding,
        Hashing,
        Stopping,
        Starting,
        Metadata,
        Error,
        Finished
    }

    public class TorrentManager : IDisposable
    {
        public TorrentManager(Torrent torrent, string savePath, TorrentSettings settings)
        {
            Torrent = torrent;
            SavePath = savePath;
            Settings = settings;
            foreach (var file in torrent.Files)
            {
                file.SavePath = savePath;
            }

            Monitor = new ConnectionMonitor(() => WantedFiles.Sum(file => file.BytesDownloaded));
        }

        public Torrent Torrent { get; }

        public string SavePath { get; }

        public TorrentSettings Settings { get; }

        public TorrentState State { get; private set; } = TorrentState.Stopped;

        public FastResume FastResume { get; private set; }

        public ConnectionMonitor Monitor { get; }

        public TrackerManager TrackerManager { get; } = new TrackerManager();

        public int OpenConnections => 0;

        /// <summary>
        /// Percent of the whole torrent on disk.
        /// </summary>
        public double Progress => Percent(Torrent.Files);

        /// <summary>
        /// Percent of the files not marked DoNotDownload on disk.
        /// </summary>
        public double PartialProgress => Percent(WantedFiles);

        private IEnumerable<TorrentFile> WantedFiles => Torrent.Files.Where(file => file.Priority != Priority.DoNotDownload);

        private static double Percent(IEnumerable<TorrentFile> files)
        {
            var length = files.Sum(file => file.Length);
            return length == 0 ? 100 : files.Sum(file => file.BytesDownloaded) * 100d / length;
        }

        public Task StartAsync()
        {
            State = TorrentState.Starting;
            State = PartialProgress >= 100 ? TorrentState.Seeding : TorrentState.Downloading;
            return Task.CompletedTask;
        }

        public Task StopAsync()
        {
            State = TorrentState.Stopping;
            State = TorrentState.Stopped;
            return Task.CompletedTask;
        }

        // With no peers there is no piece to pick, so the picker changes nothing.
        public Task ChangePickerAsync(PiecePicker picker) => Task.CompletedTask;

        public void LoadFastResume(FastResume fastResume)
        {
            if (fastResume.InfoHash.ToHex() != Torrent.InfoHash.ToHex())
            {
                throw new ArgumentException("The fast resume data belongs to another torrent");
            }

            FastResume = fastResume;
        }

        public FastResume SaveFastResume() =>
            new FastResume(Torrent.InfoHash, Torrent.Files.Select(file => file.BytesDownloaded).ToArray());

        public Task<List<PeerId>> GetPeersAsync() => Task.FromResult(new List<PeerId>());

        public void Dispose()
        {
            State = TorrentState.Stopped;
        }
    }

    public class TrackerManager
    {
        /// <summary>
        /// No tracker is contacted.
        /// </summary>
        public Task Announce() => Task.CompletedTask;
    }

    public class ConnectionMonitor
    {
        private readonly Func<long> m_dataBytesDownloaded;

        internal ConnectionMonitor(Func<long> dataBytesDownloaded)
        {
            m_dataBytesDownloaded = dataBytesDownloaded;
        }

        /// <summary>
        /// Bytes of the wanted files on disk; nothing travels, so the speeds and uploads are 0.
        /// </summary>
        public long DataBytesDownloaded => m_dataBytesDownloaded();

        public long DataBytesUploaded => 0;

        public long DownloadSpeed => 0;

        public long UploadSpeed => 0;
    }

    public class PeerId
    {
        public Uri Uri { get; }

        public string ClientApp { get; }

        public ConnectionMonitor Monitor { get; }
    }
}
