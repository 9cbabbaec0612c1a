using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Torlatro.DownloadCenter;
using Torlatro.Injection;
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
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string saveFolder;
        private readonly string hash;

        public DownloadCenterTests()
        {
            saveFolder = Path.Combine(folder, "save");
            Directory.CreateDirectory(Path.Combine(saveFolder, "show"));
            // The first of the first file's two pieces is on disk.
            File.WriteAllBytes(Path.Combine(saveFolder, "show", "a.mkv"), Encoding.ASCII.GetBytes("ab"));
            Defaults<IContext>.Provide();
            Defaults<IUserManager>.Provide();
            GlobalConfig.Connection.Config.DownloadSaveDirectory = saveFolder;

            // Adding a torrent runs through WPF dialog models, which Mono cannot load; the store and the
            // saved list hold what adding the torrent with its second file unchecked, pausing it and
            // closing left there.
            var torrentFile = Path.Combine(folder, "show.torrent");
            File.WriteAllBytes(torrentFile, MonoTorrentEngineTests.Torrent());
            hash = new MonoTorrentEngine().GetIdentify(torrentFile);
            var store = Path.Combine(folder, "Torrent", Resources2.StringResources.GetString(7734));
            Directory.CreateDirectory(store);
            File.Copy(torrentFile, Path.Combine(store, hash + ".torrent"));
            var task = new TaskItem { Id = hash, Title = "show", SavePath = saveFolder, Ignore = "1", DownloadState = DownloadState.Paused };
            using (var stream = File.Create(Path.Combine(folder, "Torrent", Resources2.StringResources.GetString(8232))))
            {
                new XmlSerializer(typeof(List<TaskItem>)).Serialize(stream, new List<TaskItem> { task });
            }
        }

        public void Dispose() => Directory.Delete(folder, true);

        private DownloadCenterViewModel StartCentre()
        {
            var previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            InjectionContext.Default.Bind<IDownloadEngine, MonoTorrentEngine>(true);
            try
            {
                return new DownloadCenterViewModel();
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
        }

        /// <summary>
        /// Pause and delete log through the WPF application class, so the test makes their
        /// downloader and engine calls itself.
        /// </summary>
        [Fact]
        public async Task ATaskStartsPausesResumesAndIsDeleted()
        {
            var centre = StartCentre();
            var engine = InjectionContext.Default.GetObject<IDownloadEngine>();
            var task = centre.AllTasks.Single();

            centre.StartCommand.Execute(task);
            Assert.Equal(DownloadState.Downloading, task.DownloadState);
            // Only the checked file is wanted: half of it is on disk.
            Assert.Equal(0.5, task.Progress);

            await task.Downloader.Pause();
            // A paused task is not taken for a waiting one.
            centre.RefreshAllTasksStatus();
            Assert.Equal(DownloadState.Paused, task.DownloadState);

            centre.StartCommand.Execute(task);
            Assert.Equal(DownloadState.Downloading, task.DownloadState);

            await task.Downloader.Stop(false);
            await engine.UnRegister(task.Downloader);
            Assert.Equal("", engine.GetStatus());
        }

        [Fact]
        public void APausedTaskStaysPausedAcrossRestartsAndResumesFromTheStore()
        {
            var centre = StartCentre();
            centre.RefreshAllTasksStatus();
            Assert.Equal(DownloadState.Paused, centre.AllTasks.Single().DownloadState);
            centre.Shutdown();

            // Now restored without a downloader, which starting it makes from the stored .torrent.
            centre = StartCentre();
            var task = centre.AllTasks.Single();
            Assert.Equal((hash, "show", "1", DownloadState.Paused), (task.Id, task.Title, task.Ignore, task.DownloadState));
            Assert.True(File.Exists(Path.Combine(folder, "Torrent", "FastResume")));
            centre.StartCommand.Execute(task);
            Assert.Equal(DownloadState.Downloading, task.DownloadState);
        }

        /// <summary>
        /// An interface stand-in whose members all give their default value, or a given shared instance.
        /// </summary>
        internal class Defaults<T> : RealProxy
        {
            private Defaults() : base(typeof(T)) { }

            /// <summary>
            /// Puts the stand-in among the container's shared instances, unless one is there.
            /// </summary>
            public static void Provide(object instance = null)
            {
                lock (Instances)
                {
                    if (!Instances.ContainsKey(typeof(T))) Instances[typeof(T)] = instance ?? new Defaults<T>().GetTransparentProxy();
                }
            }

            public static void Withdraw(object instance)
            {
                lock (Instances)
                {
                    if (Instances.TryGetValue(typeof(T), out var shared) && shared == instance) Instances.Remove(typeof(T));
                }
            }

            private static Dictionary<Type, object> Instances => (Dictionary<Type, object>)typeof(InjectionContext)
                .GetField("m_instances", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(InjectionContext.Default);

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                return new ReturnMessage(type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
