/*
 * Tests how DownloadCenterViewModel restores saved torrent tasks on start. The constructor builds
 * the files a centre reads under a fresh temporary folder: a save directory with the first bytes
 * of a.mkv, the .torrent copied into the store under its identity hash, and an XML task list with
 * one paused task. StartCentre registers the services and builds the view model with that folder
 * as the working directory, then restores the previous one. Dispose deletes the folder and calls
 * ServiceContext.Bind. The collection attribute keeps these tests from running in parallel with
 * the others in that collection, which matters because the working directory and GlobalConfig are
 * process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using PeldeRen.Tests.Services;
using ServiceBindings;
using Torlatro.DownloadCenter;
using Xunit;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Download;
using Zensatec.Download.MonoTorrent;

namespace PeldeRen.Tests.Download
{
    /// <summary>
    /// The centre keeps its data under the working directory: each instance is built in a temporary one.
    /// </summary>
    [Collection(Cache.TemporaryCacheDirectory.Name)]
    public class DownloadCenterTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each test, because xUnit creates a new instance of the class for
        /// every test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string saveFolder;
        private readonly string hash;

        public DownloadCenterTests()
        {
            saveFolder = Path.Combine(folder, "save");
            // The task's files live under save/show, next to the "show" title.
            Directory.CreateDirectory(Path.Combine(saveFolder, "show"));
            // The first of the first file's two pieces is on disk.
            File.WriteAllBytes(Path.Combine(saveFolder, "show", "a.mkv"), Encoding.ASCII.GetBytes("ab"));
            // Global configuration, set before any centre is created.
            GlobalConfig.Connection.Config.DownloadSaveDirectory = saveFolder;

            // Adding a torrent runs through WPF dialog models, which Mono cannot load; the store and the
            // saved list hold what adding the torrent with its second file unchecked, pausing it and
            // closing left there.
            var torrentFile = Path.Combine(folder, "show.torrent");
            File.WriteAllBytes(torrentFile, MonoTorrentEngineTests.Torrent());
            // The engine's identity for the torrent is the task Id and the file name in the store.
            hash = new MonoTorrentEngine().GetIdentify(torrentFile);
            var store = Path.Combine(folder, "Torrent", Resources2.StringResources.GetString(7734));
            Directory.CreateDirectory(store);
            File.Copy(torrentFile, Path.Combine(store, hash + ".torrent"));
            var task = new TaskItem { Id = hash, Title = "show", SavePath = saveFolder, Ignore = "1", DownloadState = DownloadState.Paused };
            using (var stream = File.Create(Path.Combine(folder, "Torrent", Resources2.StringResources.GetString(8232))))
            {
                // Written with the same XmlSerializer type that the second test reads back.
                new XmlSerializer(typeof(List<TaskItem>)).Serialize(stream, new List<TaskItem> { task });
            }
        }

        public void Dispose()
        {
            // Removes the save directory, the store and the task list together.
            Directory.Delete(folder, true);
            // Rebinds the service context after the registrations that StartCentre made.
            ServiceContext.Bind();
        }

        private DownloadCenterViewModel StartCentre()
        {
            var previous = Environment.CurrentDirectory;
            // The centre finds its Torrent folder relative to the working directory, so it must be
            // built while the working directory is the test folder.
            Environment.CurrentDirectory = folder;
            // As the start does: the services bound, the engine a new one.
            ServiceBootstrapper.RegisterServices();
            ServiceContext.HoldAsNull(typeof(IFrameHelperManager));
            try
            {
                return new DownloadCenterViewModel();
            }
            finally
            {
                // Restored in finally so that a failing constructor does not leave the process in
                // the temporary folder.
                Environment.CurrentDirectory = previous;
            }
        }

        [Fact]
        public void APausedTaskStaysPausedAcrossRestartsAndResumesFromTheStore()
        {
            var centre = StartCentre();
            // Refreshing must not resume a task that was saved as paused.
            centre.RefreshAllTasksStatus();
            Assert.Equal(DownloadState.Paused, centre.AllTasks.Single().DownloadState);
            // Shutting down writes the state that the second start reads, including the FastResume
            // file checked below.
            centre.Shutdown();

            // Now restored without a downloader, which starting it makes from the stored .torrent.
            centre = StartCentre();
            var task = centre.AllTasks.Single();
            // Id, title, unchecked file and paused state all survive the restart.
            Assert.Equal((hash, "show", "1", DownloadState.Paused), (task.Id, task.Title, task.Ignore, task.DownloadState));
            Assert.True(File.Exists(Path.Combine(folder, "Torrent", "FastResume")));
            // Starting the task rebuilds its downloader from the stored .torrent and moves it to
            // Downloading.
            centre.StartCommand.Execute(task);
            Assert.Equal(DownloadState.Downloading, task.DownloadState);
        }

        [Fact]
        public void ATaskWhoseTorrentIsGoneLeavesTheOtherSavedTasksInPlace()
        {
            var list = Path.Combine(folder, "Torrent", Resources2.StringResources.GetString(8232));
            var serializer = new XmlSerializer(typeof(List<TaskItem>));
            List<TaskItem> saved;
            using (var stream = File.OpenRead(list)) saved = (List<TaskItem>)serializer.Deserialize(stream);
            // Added ahead of the real task, with an Id that has no .torrent in the store.
            saved.Insert(0, new TaskItem { Id = "GONE", Title = "gone", SavePath = saveFolder, Ignore = "" });
            using (var stream = File.Create(list)) serializer.Serialize(stream, saved);

            var centre = StartCentre();
            // Both tasks still appear; the titles are sorted so the order the centre lists them in
            // does not matter.
            Assert.Equal(new[] { "gone", "show" }, centre.AllTasks.Select(t => t.Title).OrderBy(t => t));
            // The saved list still holds two entries after the start, so the missing torrent did
            // not cost any saved task.
            using (var stream = File.OpenRead(list)) Assert.Equal(2, ((List<TaskItem>)serializer.Deserialize(stream)).Count);
        }

        [Fact]
        public void ClearingTheSearchShowsEveryTask()
        {
            var centre = StartCentre();
            // An empty search text must leave the single task visible in TaskCollectionOnUi.
            centre.SearchText = "";
            Assert.Equal(hash, centre.TaskCollectionOnUi.Single().Id);
        }
    }
}
