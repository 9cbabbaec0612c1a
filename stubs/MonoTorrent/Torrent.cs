// Stands in for MonoTorrent.Torrent and TorrentFile: a .torrent file read with the bencode decoder;
// a file counts the bytes of the pieces its manager verified.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MonoTorrent.BEncoding;

namespace MonoTorrent
{
    public class Torrent
    {
        private Torrent(BEncodedDictionary metadata, byte[] infoBytes)
        {
            if (!(metadata.GetValueOrDefault("info") is BEncodedDictionary info) || infoBytes == null)
            {
                throw new FormatException("The torrent has no info dictionary");
            }

            using (var sha1 = SHA1.Create())
            {
                InfoHash = new InfoHash(sha1.ComputeHash(infoBytes));
            }

            Name = ((BEncodedString)info["name"]).Text;
            Publisher = (metadata.GetValueOrDefault("publisher") as BEncodedString)?.Text;
            PieceLength = ((BEncodedNumber)info["piece length"]).Number;
            PieceHashes = ((BEncodedString)info["pieces"]).Bytes;
            if (info.GetValueOrDefault("files") is BEncodedList files)
            {
                // Multi-file torrents keep their files in a folder named after the torrent.
                Files = files.Items.Cast<BEncodedDictionary>().Select(file => new TorrentFile(
                    Path.Combine(Name, Path.Combine(((BEncodedList)file["path"]).Items
                        .Select(part => ((BEncodedString)part).Text).ToArray())),
                    ((BEncodedNumber)file["length"]).Number)).ToArray();
            }
            else
            {
                Files = new[] { new TorrentFile(Name, ((BEncodedNumber)info["length"]).Number) };
            }

            // The pieces run over the files one after another, in the torrent's order.
            long offset = 0;
            foreach (var file in Files)
            {
                file.Offset = offset;
                file.PieceLength = PieceLength;
                offset += file.Length;
            }

            if (metadata.GetValueOrDefault("announce-list") is BEncodedList tiers)
            {
                foreach (BEncodedList tier in tiers.Items)
                {
                    var rawTier = new RawTrackerTier();
                    rawTier.AddRange(tier.Items.Select(url => ((BEncodedString)url).Text));
                    AnnounceUrls.Add(rawTier);
                }
            }
            else if (metadata.GetValueOrDefault("announce") is BEncodedString announce)
            {
                AnnounceUrls.Add(new RawTrackerTier { announce.Text });
            }
        }

        public InfoHash InfoHash { get; }

        public string Name { get; }

        public string Publisher { get; }

        public TorrentFile[] Files { get; }

        public long Size => Files.Sum(file => file.Length);

        internal long PieceLength { get; }

        /// <summary>
        /// The SHA-1 of each piece, 20 bytes one after another.
        /// </summary>
        internal byte[] PieceHashes { get; }

        internal int PieceCount => PieceHashes.Length / 20;

        public List<RawTrackerTier> AnnounceUrls { get; } = new List<RawTrackerTier>();

        public static Torrent Load(string path)
        {
            var reader = new BEncodedReader(File.ReadAllBytes(path));
            if (!(reader.ReadToEnd() is BEncodedDictionary metadata))
            {
                throw new FormatException("A torrent file holds a bencoded dictionary");
            }

            return new Torrent(metadata, reader.InfoBytes);
        }

        public static Task<Torrent> LoadAsync(string path) => Task.Run(() => Load(path));
    }

    public class TorrentFile
    {
        internal TorrentFile(string path, long length)
        {
            Path = path;
            Length = length;
        }

        /// <summary>
        /// The path inside the save folder.
        /// </summary>
        public string Path { get; }

        public long Length { get; }

        public Priority Priority { get; set; } = Priority.Normal;

        /// <summary>
        /// Set when a TorrentManager takes the torrent.
        /// </summary>
        internal string SavePath { get; set; }

        public string FullPath => SavePath == null ? Path : System.IO.Path.Combine(SavePath, Path);

        /// <summary>
        /// Where the file starts among the bytes of the whole torrent.
        /// </summary>
        internal long Offset { get; set; }

        internal long PieceLength { get; set; }

        /// <summary>
        /// The verified pieces; set when a TorrentManager takes the torrent.
        /// </summary>
        internal bool[] Verified { get; set; }

        /// <summary>
        /// The pieces that hold bytes of this file.
        /// </summary>
        internal IEnumerable<int> Pieces => Length == 0
            ? Enumerable.Empty<int>()
            : Enumerable.Range((int)(Offset / PieceLength), (int)((Offset + Length - 1) / PieceLength - Offset / PieceLength) + 1);

        /// <summary>
        /// The bytes of this file in verified pieces.
        /// </summary>
        public long BytesDownloaded => Verified == null
            ? 0
            : Pieces.Where(piece => Verified[piece])
                .Sum(piece => Math.Min((piece + 1) * PieceLength, Offset + Length) - Math.Max(piece * PieceLength, Offset));
    }

    public class RawTrackerTier : List<string>
    {
    }

    public enum Priority
    {
        DoNotDownload,
        Normal
    }
}
