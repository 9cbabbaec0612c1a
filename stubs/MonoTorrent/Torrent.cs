// Stands in for MonoTorrent.Torrent and TorrentFile: a .torrent file read with the bencode decoder.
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
        /// The bytes of this file on disk, up to its length.
        /// </summary>
        public long BytesDownloaded => SavePath != null && File.Exists(FullPath)
            ? Math.Min(new FileInfo(FullPath).Length, Length)
            : 0;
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
