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
        // Two files: show/a.mkv (4 bytes) and show/b.txt (6 bytes).
        private const string Info = "d5:filesld6:lengthi4e4:pathl5:a.mkveed6:lengthi6e4:pathl5:b.txteee"
                                    + "4:name4:show12:piece lengthi16384e6:pieces20:01234567890123456789e";

        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string torrentFile;
        private readonly string saveFolder;

        public MonoTorrentEngineTests()
        {
            saveFolder = Path.Combine(folder, "save");
            torrentFile = Path.Combine(folder, "show.torrent");
            Directory.CreateDirectory(Path.Combine(saveFolder, "show"));
            File.WriteAllBytes(torrentFile,
                Encoding.ASCII.GetBytes("d8:announce19:udp://tracker.test/4:info" + Info + "e"));
        }

        public void Dispose() => Directory.Delete(folder, true);

        private static string ExpectedHash()
        {
            using (var sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(Encoding.ASCII.GetBytes(Info)).Select(b => b.ToString("X2")));
            }
        }

        [Fact]
        public async Task AddsATorrentStartsPausesAndRemovesIt()
        {
            IDownloadEngine engine = new MonoTorrentEngine();
            engine.InitializeDownloadEngine(folder, new DownloadEngineSettings());
            Assert.True(engine.CheckValid(torrentFile));
            Assert.False(engine.CheckValid("magnet:?xt=urn:btih:" + ExpectedHash()));

            var info = engine.LoadTorrent(torrentFile);
            Assert.Equal(ExpectedHash(), info.InfoHash);
            Assert.Equal(ExpectedHash(), engine.GetIdentify(torrentFile));
            Assert.Equal("show", info.Name);
            Assert.Equal(new[] { Path.Combine("show", "a.mkv"), Path.Combine("show", "b.txt") },
                info.TorrentFiles.Select(f => f.FilePathName));

            // The second file is ignored from the start; half of the first is on disk.
            File.WriteAllBytes(Path.Combine(saveFolder, "show", "a.mkv"), new byte[2]);
            var downloader = await engine.CreateDownloader(torrentFile, saveFolder,
                new Dictionary<string, string> { [SettingKeys.IGNORE] = "1" });
            var states = new List<DownloadState>();
            downloader.StateChanged += (s, e) => states.Add(e.NewState);
            Assert.Equal(ExpectedHash(), downloader.GetIdentify());
            Assert.Equal(DownloadState.Stopped, downloader.State);
            Assert.Equal(0.5, downloader.Progress);
            Assert.Equal(new[] { 0.5, 0 }, downloader.GetFiles().Select(f => f.Progress));

            await downloader.Start();
            Assert.Equal(DownloadState.Downloading, downloader.State);
            await downloader.Pause();
            Assert.Equal(DownloadState.Paused, downloader.State);
            Assert.Equal(new[] { DownloadState.Downloading, DownloadState.Paused }, states.ToArray());

            // Only the second file wanted now: nothing of it is on disk.
            await downloader.SetIgnoredFiles(new[] { 0 });
            Assert.Equal(0, downloader.Progress);
            await downloader.SetIgnoredFiles(null);
            Assert.Equal(0.2, downloader.Progress);

            Assert.Contains(ExpectedHash(), engine.GetStatus());
            await engine.UnRegister(downloader);
            Assert.Equal("", engine.GetStatus());
        }

        [Fact]
        public async Task CompleteFilesSeedAndFastResumeSurvivesARestart()
        {
            File.WriteAllBytes(Path.Combine(saveFolder, "show", "a.mkv"), new byte[4]);
            var engine = new MonoTorrentEngine();
            engine.InitializeDownloadEngine(folder, new DownloadEngineSettings());
            var downloader = await engine.CreateDownloader(torrentFile, saveFolder,
                new Dictionary<string, string> { [SettingKeys.IGNORE] = "1" });
            await downloader.Start();
            Assert.Equal(DownloadState.Seeding, downloader.State);
            await engine.StopEngine();
            Assert.True(File.Exists(Path.Combine(folder, "FastResume")));

            var restarted = new MonoTorrentEngine();
            restarted.InitializeDownloadEngine(folder, new DownloadEngineSettings());
            var again = (MonoTorrentDownloader)await restarted.CreateDownloader(torrentFile, saveFolder, null);
            Assert.Equal(new long[] { 4, 0 }, again.TorrentManager.FastResume.FileBytes);
        }
    }
}
