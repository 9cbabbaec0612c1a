using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PeldeRen.ClientLibrary.Properties;
using PeldeRen.Tests.ClientLibrary;
using ProductUpdates;
using TrackerUpdate;
using Xunit;
using Zensatec.ClientModel;
using Zensatec.Configuration;

namespace PeldeRen.Tests.Settings
{
    public class SettingsTests
    {
        [Fact]
        public void AShortcutKeyParsesAndSavesAndTextThatIsNoNumberKeepsTheSavedValue()
        {
            var page = new ShortcutKeyViewModel();
            page.Forward = " 7000";
            Assert.Equal("7000", page.Forward);
            var saved = new ConfigurationManager<ShortcutKeySettings>(Path.Combine(Environment.CurrentDirectory, "Config")).Load();
            Assert.Equal(7000, saved.ForwardMilliseconds);

            var rewind = GlobalConfig.ShortcutKey.Config.RewindMilliseconds;
            page.Rewind = "abc";
            Assert.NotEqual("abc", page.Rewind);
            Assert.Equal(rewind, GlobalConfig.ShortcutKey.Config.RewindMilliseconds);
            Assert.Equal(7000, GlobalConfig.ShortcutKey.Config.ForwardMilliseconds);
        }

        [Fact]
        public async Task TheUpdateCheckReportsAnAvailableUpdateAndDownloadsItsPackage()
        {
            var updateFolder = Path.Combine(Environment.CurrentDirectory, Resources2.StringResources.GetString(6864));
            if (Directory.Exists(updateFolder)) Directory.Delete(updateFolder, true);
            var answer = false;
            string address = null;
            using var site = new Loopback((request, body) =>
                request == "GET /update" && answer ? "<Update Version=\"999.0\"><File Path=\"data.bin\" Size=\"5\" Md5=\"5d41402abc4b2a76b9719d911017c592\" Url=\"" + address + "files/data.bin\" /></Update>"
                : request == "GET /files/data.bin" ? "hello"
                : null);
            address = site.Address;
            Settings1.Default["CheckProductUpdate"] = site.Address + "update";
            Settings1.Default["CheckProductUpdateBeta"] = site.Address + "update";
            try
            {
                var manager = new UpdateManager();
                // A failed check leaves the manager ready for the next one.
                await manager.RefreshProductUpdateStatus();
                Assert.Equal(ProductUpdateStatus.UpdateFailed, manager.Status);

                answer = true;
                ProductUpdateStatusChangedEventArgs found = null;
                manager.StatusChanged += (sender, e) => found = found ?? (e.NewStatus == ProductUpdateStatus.WaitForDownloading ? e : null);
                await manager.RefreshProductUpdateStatus();
                Assert.Equal(ProductUpdateStatus.WaitForDownloading, manager.Status);
                Assert.NotNull(found);

                await manager.ExecuteUpdate();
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
        public async Task TheTrackerUpdateSkipsWhileTheListIsFresh()
        {
            var config = GlobalConfig.Connection.Config;
            config.EnableTrackerUpdate = true;
            config.LastTrackerUpdateTime = DateTime.Now.AddDays(-4);
            Assert.False(await new TrackerUpdateCommand().CanExecute(null));
            config.LastTrackerUpdateTime = DateTime.Now.AddDays(-6);
            Assert.True(await new TrackerUpdateCommand().CanExecute(null));
            config.EnableTrackerUpdate = false;
            Assert.False(await new TrackerUpdateCommand().CanExecute(null));
        }
    }
}
