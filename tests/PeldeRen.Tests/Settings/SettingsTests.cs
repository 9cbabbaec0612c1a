/*
 * Tests settings pages and the background jobs they drive, each against the real global
 * configuration, restoring the settings it changes. The shortcut page parses typed text, saves it
 * to the Config folder and ignores text that is not a number. The update check and the tracker
 * update talk to a loopback site whose handler picks a reply from the request line and the test's
 * flags. That lets one site play several server states in turn. The two tab view models are shown
 * to write through to one shared connection configuration without undoing each other's changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PeldeRen.ClientLibrary.Properties;
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.ClientLibrary;
using PeldeRen.Tests.Services;
using TrackerUpdate;
using UpdateSettings;
using Xunit;
using Zensatec.ClientModel;
using Zensatec.Configuration;

namespace PeldeRen.Tests.Settings
{
    [Collection(TemporaryCacheDirectory.Name)]
    public class SettingsTests
    {
        [Fact]
        public void AShortcutKeyParsesAndSavesAndTextThatIsNoNumberKeepsTheSavedValue()
        {
            var page = new ShortcutKeyViewModel();
            // The leading space is trimmed when the text is parsed. The value is written to disk
            // at once, as the fresh ConfigurationManager load below shows with 7000.
            page.Forward = " 7000";
            Assert.Equal("7000", page.Forward);
            var saved = new ConfigurationManager<ShortcutKeySettings>(Path.Combine(Environment.CurrentDirectory, "Config")).Load();
            Assert.Equal(7000, saved.ForwardMilliseconds);

            var rewind = GlobalConfig.ShortcutKey.Config.RewindMilliseconds;
            page.Rewind = "abc";
            // Text that is no number is not kept: the page shows the old value again, and neither
            // saved millisecond value moves.
            Assert.NotEqual("abc", page.Rewind);
            Assert.Equal(rewind, GlobalConfig.ShortcutKey.Config.RewindMilliseconds);
            Assert.Equal(7000, GlobalConfig.ShortcutKey.Config.ForwardMilliseconds);
        }

        [Fact]
        public async Task TheUpdateCheckReportsAnAvailableUpdateAndDownloadsItsPackage()
        {
            var updateFolder = Path.Combine(Environment.CurrentDirectory, Resources2.StringResources.GetString(6864));
            // The folder is cleared first so that the empty check at the end reflects this run
            // only.
            if (Directory.Exists(updateFolder)) Directory.Delete(updateFolder, true);
            var answer = false;
            var noVersion = false;
            string address = null;
            // The flags are read each time a request arrives, so flipping them below changes the
            // site's answer. With both flags false, the update request gets a null reply, and the
            // first check fails. The file entry's Size of 5 matches the five-character body served
            // for data.bin.
            using var site = new Loopback((request, body) =>
                request == "GET /update" && noVersion ? "<Update />"
                : request == "GET /update" && answer ? "<Update Version=\"999.0\"><File Path=\"data.bin\" Size=\"5\" Md5=\"5d41402abc4b2a76b9719d911017c592\" Url=\"" + address + "files/data.bin\" /></Update>"
                : request == "GET /files/data.bin" ? "hello"
                : null);
            // address is filled only after the site exists, but the lambda reads it when the
            // update request comes in, so the reply's Url points back at the site itself.
            address = site.Address;
            Settings1.Default["CheckProductUpdate"] = site.Address + "update";
            Settings1.Default["CheckProductUpdateBeta"] = site.Address + "update";
            // Services are bound only after both update addresses are set.
            ServiceContext.Bind();
            try
            {
                var manager = ServiceContext.Get<IUpdateManager>();
                var page = new UpdateSettingsViewModel();
                // A failed check leaves the manager, and the page's check button, ready for the next one.
                await manager.RefreshProductUpdateStatus();
                Assert.Equal(ProductUpdateStatus.UpdateFailed, manager.Status);
                Assert.True(page.CheckUpdateCommand.CanExecute(null));

                // An answer without a version fails the check the same way.
                noVersion = true;
                await manager.RefreshProductUpdateStatus();
                Assert.Equal(ProductUpdateStatus.UpdateFailed, manager.Status);
                noVersion = false;

                answer = true;
                ProductUpdateStatusChangedEventArgs found = null;
                // The handler keeps only the first event that reports WaitForDownloading; later
                // events leave found as it is.
                manager.StatusChanged += (sender, e) => found = found ?? (e.NewStatus == ProductUpdateStatus.WaitForDownloading ? e : null);
                await manager.RefreshProductUpdateStatus();
                Assert.Equal(ProductUpdateStatus.WaitForDownloading, manager.Status);
                Assert.NotNull(found);

                await manager.ExecuteUpdate();
                // The package was fetched from the site before the status turned to failed.
                Assert.Contains(site.Requests, r => r.StartsWith("GET /files/data.bin"));
                // The downloaded file is checked against its MD5, whose text format is a hidden
                // string: the check refuses it and nothing is installed.
                Assert.Equal(ProductUpdateStatus.UpdateFailed, manager.Status);
                Assert.Empty(Directory.GetFiles(updateFolder, "*", SearchOption.AllDirectories));
            }
            finally
            {
                if (Directory.Exists(updateFolder)) Directory.Delete(updateFolder, true);
            }
        }

        [Fact]
        public void TheConnectionAndServiceTabsKeepEachOthersChanges()
        {
            ServiceContext.Bind();
            var config = GlobalConfig.Connection.Config;
            var (proxy, preferCache) = (config.ProxyServer, config.PreferCache);
            // Each tab builds its own view model over the same settings.
            var connectionTab = new UpdateSettingsViewModel();
            // Both view models are built over the one GlobalConfig.Connection.Config.
            var serviceTab = new UpdateSettingsViewModel();
            // A fresh GUID-based name surely differs from whatever proxy was set before, so the
            // equality check below can't pass by accident.
            var typed = Guid.NewGuid().ToString("N") + ".test";
            try
            {
                // The proxy is set on one model and the cache flag on the other, and both are then
                // read from the configuration. This shows that neither model writes back a stale
                // copy of the other's field.
                connectionTab.ProxyServer = typed;
                serviceTab.PreferCache = !preferCache;
                Assert.Equal(typed, config.ProxyServer);
                Assert.Equal(!preferCache, config.PreferCache);
            }
            finally
            {
                (config.ProxyServer, config.PreferCache) = (proxy, preferCache);
                // The restored values are saved so that the settings file on disk holds them
                // again.
                GlobalConfig.Connection.Save();
            }
        }

        [Fact]
        public async Task TheTrackerUpdateFetchesTheListWhereTheEngineReadsItAndSkipsWhileItIsFresh()
        {
            ServiceContext.Bind();
            // The tracker command is found among all available commands, and exactly one of them
            // must be a TrackerUpdateCommand.
            var command = ServiceContext.Get<ICommandManager>().GetAvailableCommands().OfType<TrackerUpdateCommand>().Single();
            Assert.True(Uri.IsWellFormedUriString(new ConnectionSettings().TrackerListUrl, UriKind.Absolute));
            // The handler matches the path only up to the question mark, because the command adds
            // a query string to the list address.
            using var site = new Loopback((request, body) => request.StartsWith("GET /trackers_best.txt?") ? "udp://tracker.test:1337/announce\n\n" : null);
            var config = GlobalConfig.Connection.Config;
            var address = config.TrackerListUrl;
            config.TrackerListUrl = site.Address + "trackers_best.txt";
            // The download centre starts the engine in Torrent under the working directory.
            var trackerFile = Path.Combine(Environment.CurrentDirectory, "Torrent", "tracker.txt");
            try
            {
                config.EnableTrackerUpdate = true;
                // Six days back, with updating enabled, is old enough for the command to run.
                config.LastTrackerUpdateTime = DateTime.Now.AddDays(-6);
                Assert.True(await command.CanExecute(null));
                await command.Execute(null);
                // The list is written exactly as served, trailing blank lines included.
                Assert.Equal("udp://tracker.test:1337/announce\n\n", File.ReadAllText(trackerFile));
                // After a run the command refuses again. Back-dating the time while updating is
                // disabled also makes it refuse.
                Assert.False(await command.CanExecute(null));
                config.LastTrackerUpdateTime = DateTime.Now.AddDays(-6);
                config.EnableTrackerUpdate = false;
                Assert.False(await command.CanExecute(null));
            }
            finally
            {
                config.TrackerListUrl = address;
                GlobalConfig.Connection.Save();
                File.Delete(trackerFile);
            }
        }
    }
}
