/*
 * Exercises the library manager against a temporary folder of real videos made by ffmpeg. The
 * tests add the folder, import its files through a background worker, read back the stored names
 * and durations, and remove the folder again. StartLibrary binds the services and the library
 * manager, then initializes it while the process working directory points at a temporary folder,
 * because the library writes its cache and thumbnails there. RunAsync waits, with a timeout, for a
 * worker's WorkerFinished event. Dispose resets the shared global configuration the tests change.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LibraryManagement;
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.Services;
using Torlatro.Injection;
using Xunit;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Player;

namespace PeldeRen.Tests.MediaLibrary
{
    /// <summary>
    /// Tests in this collection run one after another rather than in parallel, since they share the
    /// cache, the injection context and the global configuration.
    /// </summary>
    [Collection(TemporaryCacheDirectory.Name)]
    public class LibraryTests : IDisposable
    {
        /// <summary>
        /// Being static, this directory is the same for every test in the run, so each library is
        /// initialized under the same working directory.
        /// </summary>
        private static readonly string s_workingDirectory = Path.Combine(Path.GetTempPath(), "PeldeRen.Library." + Guid.NewGuid().ToString("N"));
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "PeldeRen.Videos." + Guid.NewGuid().ToString("N"));
        private readonly ILibraryManager m_library;

        public LibraryTests()
        {
            Directory.CreateDirectory(m_folder);
            m_library = StartLibrary();
        }

        /// <summary>Binds the services and the program's library manager, and initializes it.</summary>
        internal static ILibraryManager StartLibrary()
        {
            ServiceContext.Bind();
            PlayerRegister.RegisterInjection();
            InjectionContext.Default.Bind<ILibraryManager, LibraryManager>(true);
            // The cache file and the thumbnails go under the working directory of that moment.
            Directory.CreateDirectory(s_workingDirectory);
            var previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = s_workingDirectory;
            try
            {
                var library = InjectionContext.Default.GetObject<ILibraryManager>();
                library.Initialize().GetAwaiter().GetResult();
                return library;
            }
            finally
            {
                // The working directory is process-wide, so it is restored in finally even when
                // initialization throws.
                Environment.CurrentDirectory = previous;
            }
        }

        public void Dispose()
        {
            m_library.RemoveLibraryFolder(m_folder);
            // IgnoredFiles is global configuration; clearing it stops one test's ignored file from
            // affecting the next.
            GlobalConfig.Library.Config.IgnoredFiles = new string[0];
            Directory.Delete(m_folder, true);
        }

        private string MakeVideo(string name, int seconds) =>
            Player.VideoParserTests.MakeMedia(m_folder, name, $"testsrc=duration={seconds}:size=160x120:rate=10");

        private static async Task RunAsync(ILibraryBackgroundWorker worker, Action start)
        {
            var finished = new TaskCompletionSource<bool>();
            // Subscribing before start() means a worker that finishes at once is not missed, and
            // TrySetResult tolerates the event firing more than once.
            worker.WorkerFinished += (s, e) => finished.TrySetResult(true);
            start();
            // Fails unless the finished signal arrives before the one-minute delay.
            Assert.Same(finished.Task, await Task.WhenAny(finished.Task, Task.Delay(TimeSpan.FromMinutes(1))));
        }

        /// <summary>
        /// Takes only files under this test's folder, ordered by name, as name, duration and
        /// standalone flag.
        /// </summary>
        private (string, int?, bool)[] FilesOfTheFolder() =>
            m_library.VideoFiles.Where(f => f.Path.StartsWith(m_folder)).OrderBy(f => f.Name)
                .Select(f => (f.Name, f.Duration, f.IsStandalone)).ToArray();

        [Fact]
        public async Task ImportsTheVideosOfALibraryFolderWithTheirDurationAndSkipsAnIgnoredFile()
        {
            MakeVideo("ep01.mp4", 2);
            MakeVideo("ep02.mp4", 3);
            var ignored = MakeVideo("ep03.mp4", 1);
            // ep03.mp4 is marked as ignored before the import, so only ep01 and ep02 appear, with
            // durations of 2 and 3 seconds.
            GlobalConfig.Library.Config.IgnoredFiles = new[] { ignored };
            Assert.True(m_library.AddLibraryFolder(m_folder));

            var worker = m_library.GetBackgroundWorker();
            await RunAsync(worker, () => worker.StartFiles(Directory.GetFiles(m_folder)));

            Assert.Equal(new (string, int?, bool)[] { ("ep01.mp4", 2, false), ("ep02.mp4", 3, false) }, FilesOfTheFolder());

            // The library page lists them under one node per folder level of their path.
            var page = new LibraryViewModels.LibraryViewModel();
            await page.RefreshAsync();
            var level = page.GroupingByFolderList;
            // Walks down the grouping tree one path segment at a time and requires exactly one
            // node per segment; the node for the folder itself must then have no further child
            // nodes.
            foreach (var folder in m_folder.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
                level = level.Single(item => item.Title == folder).Items;
            Assert.Empty(level);
        }

        [Fact]
        public async Task RemovingALibraryFolderRemovesItsFilesAtTheNextRefresh()
        {
            var video = MakeVideo("ep01.mp4", 1);
            Assert.True(m_library.AddLibraryFolder(m_folder));
            var import = m_library.GetBackgroundWorker();
            await RunAsync(import, () => import.StartFiles(new[] { video }));
            Assert.Single(FilesOfTheFolder());

            Assert.True(m_library.RemoveLibraryFolder(m_folder));
            Assert.DoesNotContain(m_folder, m_library.LibraryFolders);
            // Removing the folder only marks the library as changed; its files disappear once a
            // refresh worker runs Start.
            Assert.True(m_library.IsFileChanged);
            var refresh = m_library.GetBackgroundWorker();
            await RunAsync(refresh, refresh.Start);

            Assert.Empty(FilesOfTheFolder());
        }
    }
}
