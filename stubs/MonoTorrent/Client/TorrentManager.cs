// Stands in for MonoTorrent.Client.TorrentManager: the state of one torrent (start, stop, file
// priorities, progress from the pieces on disk that match their SHA-1); it connects to no peer
// and no tracker.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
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
            m_verified = new bool[torrent.PieceCount];
            foreach (var file in torrent.Files)
            {
                file.SavePath = savePath;
                file.Verified = m_verified;
            }

            Monitor = new ConnectionMonitor(() => WantedFiles.Sum(file => file.BytesDownloaded));
        }

        public Torrent Torrent { get; }

        public string SavePath { get; }

        public TorrentSettings Settings { get; }

        private readonly bool[] m_verified;

        private TorrentState m_state = TorrentState.Stopped;

        /// <summary>
        /// A running torrent seeds while its wanted files are complete and downloads otherwise.
        /// </summary>
        public TorrentState State
        {
            get
            {
                if (m_state == TorrentState.Downloading || m_state == TorrentState.Seeding)
                {
                    m_state = PartialProgress >= 100 ? TorrentState.Seeding : TorrentState.Downloading;
                }

                return m_state;
            }
            private set => m_state = value;
        }

        public FastResume FastResume { get; private set; }

        public ConnectionMonitor Monitor { get; }

        public TrackerManager TrackerManager { get; } = new TrackerManager();

        public int OpenConnections => 0;

        /// <summary>
        /// Percent of the pieces of the whole torrent verified.
        /// </summary>
        public double Progress => Percent(Enumerable.Range(0, m_verified.Length));

        /// <summary>
        /// Percent of the pieces of the files not marked DoNotDownload verified.
        /// </summary>
        public double PartialProgress => Percent(WantedFiles.SelectMany(file => file.Pieces).Distinct());

        private IEnumerable<TorrentFile> WantedFiles => Torrent.Files.Where(file => file.Priority != Priority.DoNotDownload);

        private double Percent(IEnumerable<int> pieces)
        {
            var all = pieces.ToList();
            return all.Count == 0 ? 100 : all.Count(piece => m_verified[piece]) * 100d / all.Count;
        }

        public Task StartAsync()
        {
            State = TorrentState.Hashing;
            HashCheck();
            State = TorrentState.Downloading;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Checks every piece on disk against its SHA-1 from the torrent.
        /// </summary>
        private void HashCheck()
        {
            using (var sha1 = SHA1.Create())
            {
                for (int piece = 0; piece < m_verified.Length; piece++)
                {
                    var data = ReadPiece(piece);
                    m_verified[piece] = data != null
                        && sha1.ComputeHash(data).SequenceEqual(new ArraySegment<byte>(Torrent.PieceHashes, piece * 20, 20));
                }
            }
        }

        /// <summary>
        /// The bytes of a piece from the files it spans, or null when one of them is missing or short.
        /// </summary>
        private byte[] ReadPiece(int piece)
        {
            long start = piece * Torrent.PieceLength;
            long end = Math.Min(start + Torrent.PieceLength, Torrent.Size);
            var data = new byte[end - start];
            foreach (var file in Torrent.Files.Where(f => f.Offset < end && f.Offset + f.Length > start))
            {
                long from = Math.Max(start, file.Offset);
                long to = Math.Min(end, file.Offset + file.Length);
                if (!File.Exists(file.FullPath) || new FileInfo(file.FullPath).Length < to - file.Offset)
                {
                    return null;
                }

                using (var stream = File.OpenRead(file.FullPath))
                {
                    stream.Position = from - file.Offset;
                    if (stream.Read(data, (int)(from - start), (int)(to - from)) < to - from)
                    {
                        return null;
                    }
                }
            }

            return data;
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
            fastResume.Bitfield.CopyTo(m_verified, 0);
        }

        public FastResume SaveFastResume() => new FastResume(Torrent.InfoHash, (bool[])m_verified.Clone());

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
        /// Bytes of the wanted files in verified pieces; nothing travels, so the speeds and uploads
        /// are 0.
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
