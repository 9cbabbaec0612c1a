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
        // Two files: show/a.mkv (4 bytes) and show/b.txt (6 bytes).
        private const string Torrent = "d4:infod5:filesld6:lengthi4e4:pathl5:a.mkveed6:lengthi6e4:pathl5:b.txteee"
                                       + "4:name4:show12:piece lengthi16384e6:pieces20:01234567890123456789ee";

        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string saveFolder;
        private readonly string hash;

        public DownloadCenterTests()
        {
            saveFolder = Path.Combine(folder, "save");
            Directory.CreateDirectory(Path.Combine(saveFolder, "show"));
            File.WriteAllBytes(Path.Combine(saveFolder, "show", "a.mkv"), new byte[2]);
            Defaults<IContext>.Provide();
            Defaults<IUserManager>.Provide();
            GlobalConfig.Connection.Config.DownloadSaveDirectory = saveFolder;

            // The .torrent sits in the centre's store, as adding it left it, and the saved list names
            // the task with its second file unchecked.
            var torrentFile = Path.Combine(folder, "show.torrent");
            File.WriteAllBytes(torrentFile, Encoding.ASCII.GetBytes(Torrent));
            hash = new MonoTorrentEngine().GetIdentify(torrentFile);
            var store = Path.Combine(folder, "Torrent", "metadata");
            Directory.CreateDirectory(store);
            File.Copy(torrentFile, Path.Combine(store, hash + ".torrent"));
            var task = new TaskItem { Id = hash, Title = "show", SavePath = saveFolder, Ignore = "1", LazyLoad = true, DownloadState = DownloadState.Paused };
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
            Assert.Null(task.Downloader);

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
        public void TheTaskListSurvivesARestart()
        {
            var centre = StartCentre();
            centre.StartCommand.Execute(centre.AllTasks.Single());
            centre.Shutdown();

            var task = StartCentre().AllTasks.Single();
            Assert.Equal(hash, task.Id);
            Assert.Equal("show", task.Title);
            Assert.Equal("1", task.Ignore);
            // It was downloading: after the restart it waits for a free slot.
            Assert.Equal(DownloadState.Stopped, task.DownloadState);
            Assert.True(File.Exists(Path.Combine(folder, "Torrent", "FastResume")));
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
