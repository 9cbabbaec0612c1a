/*
 * Drives the MonoTorrent-based download engine with a hand-built torrent of two files in 2-byte
 * pieces, so expected progress can be counted by hand from which pieces on disk hash correctly.
 * Each instance gets its own temporary folder holding the .torrent and a save folder. The engine
 * is initialized on that folder, and a downloader is created for the torrent, started, paused or
 * given different ignored files, and then unregistered, or the engine is stopped. The second test
 * starts a new engine on the same folder to check that verified pieces come back from the
 * fast-resume data left behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using Zensatec.Download;
using Zensatec.Download.MonoTorrent;

namespace PeldeRen.Tests.Download
{
    public class MonoTorrentEngineTests : IDisposable
    {
        // Two files: show/a.mkv ("abcd") and show/b.txt ("efghij"), in pieces of 2 bytes.
        private static readonly byte[] Info = Encoding.ASCII.GetBytes("d5:filesld6:lengthi4e4:pathl5:a.mkveed6:lengthi6e4:pathl5:b.txteee"
                                    + "4:name4:show12:piece lengthi2e6:pieces100:").Concat(PieceHashes("abcdefghij")).Concat(new[] { (byte)'e' }).ToArray();

        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string torrentFile;
        private readonly string saveFolder;

        public MonoTorrentEngineTests()
        {
            saveFolder = Path.Combine(folder, "save");
            torrentFile = Path.Combine(folder, "show.torrent");
            Directory.CreateDirectory(Path.Combine(saveFolder, "show"));
            // The 19 is the bencode length of the tracker address; the announce key goes before
            // info because bencoded dictionary keys are kept in sorted order.
            File.WriteAllBytes(torrentFile, Torrent("8:announce19:udp://tracker.test/"));
        }

        /// <summary>
        /// The .torrent of the two files, with the given keys before its info.
        /// </summary>
        internal static byte[] Torrent(string keys = "") =>
            Encoding.ASCII.GetBytes("d" + keys + "4:info").Concat(Info).Concat(new[] { (byte)'e' }).ToArray();

        /// <summary>
        /// Concatenates the 20-byte SHA-1 of each 2-byte slice of the content; for the 10 bytes
        /// used in Info that makes 5 hashes, which are the 100 bytes that "pieces100:" announces.
        /// </summary>
        private static IEnumerable<byte> PieceHashes(string content)
        {
            using (var sha1 = SHA1.Create())
            {
                // ToArray runs the hashing while the SHA1 instance is still alive; a lazy sequence
                // would be enumerated only after the using block had disposed it.
                return Enumerable.Range(0, content.Length / 2)
                    .SelectMany(i => sha1.ComputeHash(Encoding.ASCII.GetBytes(content.Substring(i * 2, 2)))).ToArray();
            }
        }

        public void Dispose() => Directory.Delete(folder, true);

        private static string ExpectedHash()
        {
            using (var sha1 = SHA1.Create())
            {
                // The info hash is the SHA-1 of the bencoded info dictionary, written as uppercase
                // hex, and the tests compare the engine's identifiers against it.
                return string.Concat(sha1.ComputeHash(Info).Select(b => b.ToString("X2")));
            }
        }

        [Fact]
        public async Task AddsATorrentStartsPausesAndRemovesIt()
        {
            IDownloadEngine engine = new MonoTorrentEngine();
            engine.InitializeDownloadEngine(folder, new DownloadEngineSettings());
            Assert.True(engine.CheckValid(torrentFile));
            // The engine is expected to reject a magnet link, even one that names this torrent's
            // own hash.
            Assert.False(engine.CheckValid("magnet:?xt=urn:btih:" + ExpectedHash()));

            var info = engine.LoadTorrent(torrentFile);
            Assert.Equal(ExpectedHash(), info.InfoHash);
            Assert.Equal(ExpectedHash(), engine.GetIdentify(torrentFile));
            Assert.Equal("show", info.Name);
            Assert.Equal(new[] { Path.Combine("show", "a.mkv"), Path.Combine("show", "b.txt") },
                info.TorrentFiles.Select(f => f.FilePathName));

            // The second file is ignored from the start; the first piece of the first is right,
            // the second is not, and the second file is all zeros.
            File.WriteAllBytes(Path.Combine(saveFolder, "show", "a.mkv"), Encoding.ASCII.GetBytes("ab\0\0"));
            File.WriteAllBytes(Path.Combine(saveFolder, "show", "b.txt"), new byte[6]);
            // The IGNORE setting of "1" is how the second file is marked as ignored when the
            // downloader is created.
            var downloader = await engine.CreateDownloader(torrentFile, saveFolder,
                new Dictionary<string, string> { [SettingKeys.IGNORE] = "1" });
            var states = new List<DownloadState>();
            downloader.StateChanged += (s, e) => states.Add(e.NewState);
            Assert.Equal(ExpectedHash(), downloader.GetIdentify());
            Assert.Equal(DownloadState.Stopped, downloader.State);
            // No piece is checked before the start.
            Assert.Equal(0, downloader.Progress);

            await downloader.Start();
            Assert.Equal(DownloadState.Downloading, downloader.State);
            // Only a.mkv's two pieces are wanted; "ab" hashes correctly and "\0\0" does not, so 1
            // of 2 gives 0.5, and b.txt's own progress is 0.
            Assert.Equal(0.5, downloader.Progress);
            Assert.Equal(new[] { 0.5, 0 }, downloader.GetFiles().Select(f => f.Progress));
            await downloader.Pause();
            Assert.Equal(DownloadState.Paused, downloader.State);
            // The handler records only the changes caused by Start and Pause, not the initial
            // Stopped state.
            Assert.Equal(new[] { DownloadState.Downloading, DownloadState.Paused }, states.ToArray());

            // Only the second file wanted now: none of its pieces is right.
            await downloader.SetIgnoredFiles(new[] { 0 });
            Assert.Equal(0, downloader.Progress);
            await downloader.SetIgnoredFiles(null);
            // With nothing ignored, all five pieces count and only the first is correct: 1 of 5
            // gives 0.2.
            Assert.Equal(0.2, downloader.Progress);

            Assert.Contains(ExpectedHash(), engine.GetStatus());
            await engine.UnRegister(downloader);
            // Unregistering the only downloader leaves an empty status string.
            Assert.Equal("", engine.GetStatus());
        }

        [Fact]
        public async Task CompleteFilesSeedAndFastResumeSurvivesARestart()
        {
            // a.mkv is complete, with "ab" and "cd" both verifying, while b.txt is never written.
            File.WriteAllBytes(Path.Combine(saveFolder, "show", "a.mkv"), Encoding.ASCII.GetBytes("abcd"));
            var engine = new MonoTorrentEngine();
            engine.InitializeDownloadEngine(folder, new DownloadEngineSettings());
            var downloader = await engine.CreateDownloader(torrentFile, saveFolder, null);
            await downloader.Start();
            Assert.Equal(DownloadState.Downloading, downloader.State);
            // The missing file is no longer wanted: what is left is complete.
            await downloader.SetIgnoredFiles(new[] { 1 });
            Assert.Equal(DownloadState.Seeding, downloader.State);
            // Stopping the engine is expected to write the FastResume file into the folder the
            // engine was initialized on.
            await engine.StopEngine();
            Assert.True(File.Exists(Path.Combine(folder, "FastResume")));

            // The verified pieces come back before any check: 2 of 5.
            var restarted = new MonoTorrentEngine();
            restarted.InitializeDownloadEngine(folder, new DownloadEngineSettings());
            var again = await restarted.CreateDownloader(torrentFile, saveFolder, null);
            // No ignored files are passed here, so all five pieces count and the two restored ones
            // give 0.4.
            Assert.Equal(0.4, again.Progress);
        }
    }
}
