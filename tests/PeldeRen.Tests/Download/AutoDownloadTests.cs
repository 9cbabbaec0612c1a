/*
 * Covers the automatic download manager in three ways: filtering a feed and adding tasks through
 * the download centre's add-task event, dating only the rule that ran, and sending a torrent to
 * aria2 over JSON-RPC. The constructor writes a small torrent file and registers the services with
 * the frame helper held as null. Dispose deletes the file and restores the shared bindings. Each
 * test that needs the add-task event registers a handler that marks every request a success, and
 * removes it in finally so it cannot answer another test's events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AutoDownload;
using PeldeRen.Tests.ClientLibrary;
using PeldeRen.Tests.Services;
using ServiceBindings;
using Torlatro.DownloadCenter;
using Torlatro.EventService;
using Torlatro.Injection;
using Xunit;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Download;
using Zensatec.Download.MonoTorrent;
using Zensatec.Entity.ServiceEntity;

namespace PeldeRen.Tests.Download
{
    [Collection(Cache.TemporaryCacheDirectory.Name)]
    public class AutoDownloadTests : IDisposable
    {
        /// <summary>
        /// A minimal bencoded single-file torrent: one 4-byte file named a.mkv, a piece length of
        /// 16384, and a 20-byte pieces field.
        /// </summary>
        private const string Torrent = "d4:infod6:lengthi4e4:name5:a.mkv12:piece lengthi16384e6:pieces20:01234567890123456789ee";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test writes and deletes a file under
        /// its own name.
        /// </summary>
        private readonly string torrentFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".torrent");

        public AutoDownloadTests()
        {
            File.WriteAllBytes(torrentFile, Encoding.ASCII.GetBytes(Torrent));
            ServiceBootstrapper.RegisterServices();
            ServiceContext.HoldAsNull(typeof(IFrameHelperManager));
        }

        public void Dispose()
        {
            File.Delete(torrentFile);
            ServiceContext.Bind();
        }

        /// <summary>
        /// The rule's search address is a hidden string, so the feed is given as ParseOneRule would
        /// have read it; the download centre's handler is stood in for (its magnet dialog model is WPF).
        /// </summary>
        [Fact]
        public async Task ARuleAddsTheNewestOfEachTitleWithinTheSizeLimitAskingOnce()
        {
            // The start creates the centre, whose data lives under the working directory.
            var previous = Environment.CurrentDirectory;
            // The working directory is changed only while the centre is resolved, then set back,
            // so the rest of the test runs from the usual directory.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            InjectionContext.Default.GetObject<DownloadCenterViewModel>();
            Environment.CurrentDirectory = previous;
            var events = new List<AddDownloadTaskEvent>();
            // Each request is recorded and marked successful. DownloadRule's count of 2 below
            // matches the two requests this handler accepts.
            EventHub.RegisterEventHandler<AddDownloadTaskEvent>("OnAddDownloadTask", async e =>
            {
                events.Add(e);
                e.IsSuccess = true;
            });
            try
            {
                var folder = Path.Combine(Path.GetTempPath(), "rule");
                // Of the four entries, two pass. The second show 02 entry is 900, over the limit
                // of 500, and of the two show 01 entries only the later-dated one is kept.
                var rule = new AutoDownloadRule { Keyword = "show", Folder = folder, ChooseNewerIfDuplicate = true, LimitFileSize = 500 };
                var feed = new[]
                {
                    new ResourceInfo { Title = "show 01", Magnet = "m1-old", PublishDate = "2024-01-01", FileSizeInMB = 300, SubgroupName = "G" },
                    new ResourceInfo { Title = "show 01", Magnet = "m1-new", PublishDate = "2024-01-02", FileSizeInMB = 300, SubgroupName = "G" },
                    new ResourceInfo { Title = "show 02", Magnet = "m2", PublishDate = "2024-01-08", FileSizeInMB = 900, SubgroupName = "G" },
                    new ResourceInfo { Title = "show 03", Magnet = "m3", PublishDate = "2024-01-15", FileSizeInMB = 400 },
                };
                var manager = InjectionContext.Default.GetObject<IAutoDownloadManager>();

                var matched = manager.FilterResources(feed, rule.ChooseNewerIfDuplicate, rule.LimitFileSize);
                Assert.Equal(2, await manager.DownloadRule(rule, matched.ToList()));

                // Tasks are added newest first by publish date. An entry with a subgroup is saved
                // in a subfolder named after it, while show 03 has none and goes straight into the
                // folder.
                Assert.Equal(new[] { "m3", "m1-new" }, events.Select(e => e.MagnetUrl));
                Assert.All(events, e => Assert.True(e.SkipIfTaskExists));
                Assert.Equal(new[] { folder, Path.Combine(folder, "G") }, events.Select(e => e.SavePath));
            }
            finally
            {
                EventHub.UnregisterHandler("OnAddDownloadTask");
            }
        }

        [Fact]
        public async Task OnlyTheRuleThatRanTakesTheDateOfItsNewestAddedItem()
        {
            var previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            InjectionContext.Default.GetObject<DownloadCenterViewModel>();
            Environment.CurrentDirectory = previous;
            EventHub.RegisterEventHandler<AddDownloadTaskEvent>("OnAddDownloadTask", async e => e.IsSuccess = true);
            // The stored rule list is kept and put back in finally, because the test replaces it
            // on the shared configuration.
            var rules = GlobalConfig.Connection.Config.AutoDownloadRules;
            try
            {
                // Two stored rules share a folder.
                var folder = Path.Combine(Path.GetTempPath(), "rule");
                var other = new AutoDownloadRule { Keyword = "other", Folder = folder };
                var rule = new AutoDownloadRule { Keyword = "show", Folder = folder };
                GlobalConfig.Connection.Config.AutoDownloadRules = new List<AutoDownloadRule> { other, rule };
                var manager = InjectionContext.Default.GetObject<IAutoDownloadManager>();

                var feed = new List<ResourceInfo> { new ResourceInfo { Title = "show 01", Magnet = "m1", PublishDate = "2024-01-02" } };
                // One item is added, so the count is 1. The rule passed in takes that item's
                // publish date as its LastDownloadTime, while the other rule in the same folder
                // keeps its default.
                Assert.Equal(1, await manager.DownloadRule(rule, feed));

                Assert.Equal(new DateTime(2024, 1, 2), rule.LastDownloadTime);
                Assert.Equal(default(DateTime), other.LastDownloadTime);
            }
            finally
            {
                GlobalConfig.Connection.Config.AutoDownloadRules = rules;
                EventHub.UnregisterHandler("OnAddDownloadTask");
            }
        }

        [Fact]
        public async Task ARemoteTaskReachesAria2OnceWithTheTorrent()
        {
            // The engine's identifier for the torrent, lower-cased, is what the tellActive reply
            // reports as infoHash, so after the first add the task shows as already present.
            var hash = new MonoTorrentEngine().GetIdentify(torrentFile).ToLowerInvariant();
            var added = new List<string>();
            // For addTorrent, the handler records the body and returns a gid. For tellActive, it
            // lists one active entry with the torrent's hash for each recorded add. saveSession
            // returns OK, and any other method returns an empty list.
            using (var aria2 = new Loopback((request, body) =>
                   {
                       var id = "\"id\":\"1\",\"jsonrpc\":\"2.0\"";
                       if (body.Contains("aria2.addTorrent"))
                       {
                           added.Add(body);
                           return "{" + id + ",\"result\":\"0001\"}";
                       }
                       if (body.Contains("aria2.tellActive"))
                           return "{" + id + ",\"result\":[" + string.Join(",", added.Select(a => "{\"gid\":\"0001\",\"infoHash\":\"" + hash + "\"}")) + "]}";
                       return "{" + id + ",\"result\":" + (body.Contains("aria2.saveSession") ? "\"OK\"" : "[]") + "}";
                   }))
            {
                var port = new Uri(aria2.Address).Port;
                // Engine 1 is taken as aria2 at this host and port. The token is sent as the first
                // parameter with a token: prefix, and the torrent bytes follow in base64.
                GlobalConfig.Connection.Config.Aria2 = new Aria2Integration { Host = "127.0.0.1", Port = port, Token = "secret" };
                var manager = InjectionContext.Default.GetObject<IAutoDownloadManager>();

                await manager.AddRemoteTask(torrentFile, 1);
                Assert.Equal("[\"token:secret\",\"" + Convert.ToBase64String(File.ReadAllBytes(torrentFile)) + "\"]",
                    Newtonsoft.Json.Linq.JObject.Parse(added.Single())["params"].ToString(Newtonsoft.Json.Formatting.None));
                Assert.Contains(aria2.Requests, r => r.Contains("aria2.saveSession"));

                // aria2 already holds it: the same torrent is refused, and nothing is added.
                var exists = await Assert.ThrowsAsync<RemoteTaskFailedException>(() => manager.AddRemoteTask(torrentFile, 1));
                Assert.Equal(AutoDownloadFailedReason.TaskExists, exists.Reason);
                Assert.Single(added);

                // No other engine can take a task.
                var other = await Assert.ThrowsAsync<RemoteTaskFailedException>(() => manager.AddRemoteTask(torrentFile, 2));
                // Asking for engine 2 fails with NotConfigured, and the handler records no further
                // add.
                Assert.Equal(AutoDownloadFailedReason.NotConfigured, other.Reason);
            }
        }
    }
}
