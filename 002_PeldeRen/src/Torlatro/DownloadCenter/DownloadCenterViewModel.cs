/*
 * Backs the download center view by owning a download engine configured from the global connection
 * settings, a set of task items keyed by string, and the commands and collection the UI binds to.
 * The constructor makes sure a usable save folder exists, initializes the engine, loads tasks and
 * applies speed limits, then wires up commands, a one-second refresh timer and event hub handlers.
 * Each timer tick refreshes every task's status, totals the speeds, and starts waiting tasks while
 * fewer than the configured maximum are downloading. AddDownloadTask resolves a magnet link to a
 * torrent file, adds it to the requested folder and announces the new task. Changing the filter,
 * sort order or search text rebuilds the visible collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Zensatec.ClientModel;
using Zensatec.Download;
using FirstFloor.ModernUI.Presentation;
using Zensatec.Provider;
using Torlatro.EventService;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Microsoft.Win32;
using Zensatec.Configuration;

namespace Torlatro.DownloadCenter
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public partial class DownloadCenterViewModel : InjectedNotifyPropertyChanged
    {
        [Inject]
        public IContext CurrentContext { get; set; }

        [Inject]
        public IUserManager UserManager { get; set; }   

        /// <summary>
        /// Order matters here: the save folder is repaired before anything reads it, and the engine
        /// is initialized before LoadTasks runs and before its speed limits are set. The refresh
        /// timer first fires one second after construction and then every second.
        /// </summary>
        public DownloadCenterViewModel()
        {
            taskDictionary = new ConcurrentDictionary<string, TaskItem>();
            taskFilterIndex = 1;
            fileLock = new object();
            // A blank or no longer existing save folder falls back to the user's Videos folder,
            // and the setting is saved at once so the next start finds a valid folder.
            if (string.IsNullOrWhiteSpace(GlobalConfig.Connection.Config.DownloadSaveDirectory) ||
                !Directory.Exists(GlobalConfig.Connection.Config.DownloadSaveDirectory))
            {
                GlobalConfig.Connection.Config.DownloadSaveDirectory =
                    Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                GlobalConfig.Connection.Save();
            }
            // Resolved against the process working directory at construction time, not against the
            // executable's folder.
            dataDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Torrent");
            downloadEngine = this.GetObject<IDownloadEngine>();
            downloadEngine.InitializeDownloadEngine(dataDirectory, new DownloadEngineSettings()
            {
                EnableFastResume = GlobalConfig.Connection.Config.EnableStreamMode,
                Port = (ushort) GlobalConfig.Connection.Config.BtEnginePort,
                IsAllowPublicPeersInLocalPeerDiscovery = false,
                EnableDht = GlobalConfig.Connection.Config.EnableDht,
                EnableCustomTracker = GlobalConfig.Connection.Config.EnableCustomTracker,
                EnableHoleServer = GlobalConfig.Connection.Config.EnableHoleServer,
                EnableUpnp = GlobalConfig.Connection.Config.EnableUpnp,
                EnableLocalDiscovery = GlobalConfig.Connection.Config.EnableLocalDiscovery,
            });
            LoadTasks();
            // Settings hold bytes per second, so both limits go through ToKiloBytesLimit, which
            // turns 0 into -1.
            downloadEngine.SetSpeedLimit(ToKiloBytesLimit(GlobalConfig.Connection.Config.DownloadSpeedLimit),
                ToKiloBytesLimit(GlobalConfig.Connection.Config.UploadSpeedLimit));
            StartCommand = new RelayCommand(RestartTaskItem);
            PauseCommand = new RelayCommand(a => SwitchDownloadState(a as TaskItem));
            // The callback runs on a thread-pool thread, so a tick can overlap the UI thread and a
            // still-running earlier tick.
            refreshTimer = new Timer(RefreshAllTasksStatus, null, 1000, 1000);
            DeleteCommand = new RelayCommand(DeleteTaskOnly);
            DeleteWithFileCommand = new RelayCommand(DeleteTaskAndFiles);
            AddMagnetTaskCommand = new RelayCommand(AddMagnetLink);
            AddBtTaskCommand = new RelayCommand(BrowseTorrentFile);
            SaveTorrentCommand = new RelayCommand(ExportTaskFile);
            Torlatro.EventService.EventHub.RegisterEventHandler<string>(TagEvents.EvtLoadFentaRo, DispatchUrlAsync);
            Torlatro.EventService.EventHub.RegisterEventHandler<string>("RequestPauseTask", DispatchUrlInBackgroundAsync);
            Torlatro.EventService.EventHub.RegisterEventHandler<AddDownloadTaskEvent>(new AddDownloadTaskEvent().Identify, AddDownloadTaskAsync);
            Torlatro.EventService.EventHub.RegisterEventHandler<ChangeDownloadSettingsEvent>(new ChangeDownloadSettingsEvent().Identify, ChangeSettingsAsync);
            Torlatro.EventService.EventHub.RegisterEventHandler<TaskItem>("ProcessTask", DeleteRemove);
            Torlatro.EventService.EventHub.RegisterEventHandler<string>("TorrentFileToLoad", async file => BrowseTorrentFile(file));
        }

        private readonly IDownloadEngine downloadEngine;

        private readonly Timer refreshTimer;

        /// <summary>
        /// AddDownloadTask looks up keys by the parsed torrent hash.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskItem> taskDictionary;

        private readonly string dataDirectory;

        private int pendingCount;

        private ObservableCollection<TaskItem> taskCollection;

        private long downloadSpeedBytes;

        private long uploadSpeedBytes;

        private int taskFilterIndex;

        private TaskSortType sortType;

        private bool sortAscending;

        private string searchKeyword;

        private ICommand addBtTaskCommandBacking;

        private ICommand addMagnetTaskCommandBacking;

        private ICommand startCommandBacking;

        private ICommand pauseCommandBacking;

        private ICommand deleteCommandBacking;

        private ICommand deleteWithFileCommandBacking;

        private ICommand saveTorrentCommandBacking;

        /// <summary>
        /// Set while a refresh tick runs so that an overlapping timer callback returns at once. It
        /// is volatile so each thread-pool thread reads the latest value.
        /// </summary>
        private volatile bool isRefreshing;

        private readonly object fileLock;

        /// <summary>
        /// Any failure is logged and swallowed, so callers learn the outcome only through
        /// e.IsSuccess and e.CreatedTaskItem.
        /// </summary>
        public async Task AddDownloadTask(AddDownloadTaskEvent e)
        {
            try
            {
                // The link is resolved to a .torrent the way the magnet dialog does it, then added
                // without a dialog into the requested folder.
                var magnetWindowViewModel = new AddMagnetWindowViewModel(e.MagnetUrl);
                await magnetWindowViewModel.ParseUrl(true);
                var parseResult = magnetWindowViewModel.MagnetParseResults.FirstOrDefault(p => p.ParseSuccessed);
                // && binds tighter than ||, so the existing-task check applies only when a result
                // was found and SkipIfTaskExists is set. The null check short-circuits before Hash
                // is read.
                if (parseResult == null || e.SkipIfTaskExists && taskDictionary.ContainsKey(parseResult.Hash))
                {
                    return;
                }
                // Only the first returned task is used. The callback sets the save path to
                // e.SavePath on the object AddTorrentFiles passes it. An empty result returns
                // early and leaves IsSuccess false.
                TaskItem newTask = AddTorrentFiles(new[] { parseResult.TorrentFilePath }, vm => vm.SavePath = e.SavePath).FirstOrDefault();
                if (newTask == null)
                {
                    return;
                }
                // Both values are set before the notification, so if Enqueue throws, the event
                // still reports success.
                e.CreatedTaskItem = newTask;
                e.IsSuccess = true;

                // Listeners get the id of the task that was created.
                await Torlatro.EventService.EventHub.Enqueue("OnTaskReady",
                    new TaskCreatedEvent {Payload = e.MagnetUrl, TaskId = newTask.Id});
            }
            catch (Exception ex)
            {
                Torlatro.Log.Logger.Warning(ex);
            }
        }

        /// <summary>
        /// The settings keep bytes per second with 0 for no limit; the engine takes KB/s with -1.
        /// </summary>
        private static int ToKiloBytesLimit(int bytesPerSecond)
        {
            // Integer division truncates, and the floor is 1 KB/s: 512 gives 1, 1536 gives 1,
            // 2097152 gives 2048, and 0 or any negative value gives -1.
            return bytesPerSecond > 0 ? Math.Max(1, bytesPerSecond / 1024) : -1;
        }

        public ICommand AddBtTaskCommand
        {
            get { return addBtTaskCommandBacking; }
            set { addBtTaskCommandBacking = value; }
        }

        public ICommand AddMagnetTaskCommand
        {
            get { return addMagnetTaskCommandBacking; }
            set { addMagnetTaskCommandBacking = value; }
        }

        public ICommand StartCommand
        {
            get { return startCommandBacking; }
            set { startCommandBacking = value; }
        }

        public ICommand PauseCommand
        {
            get { return pauseCommandBacking; }
            set { pauseCommandBacking = value; }
        }

        public ICommand DeleteCommand
        {
            get { return deleteCommandBacking; }
            set { deleteCommandBacking = value; }
        }

        public ICommand DeleteWithFileCommand
        {
            get { return deleteWithFileCommandBacking; }
            set { deleteWithFileCommandBacking = value; }
        }

        public ICommand SaveTorrentCommand
        {
            get { return saveTorrentCommandBacking; }
            set { saveTorrentCommandBacking = value; }
        }

        /// <summary>
        /// Replaces the whole collection and always raises change notification, so bindings switch
        /// to the new instance.
        /// </summary>
        public ObservableCollection<TaskItem> TaskCollectionOnUi
        {
            get { return taskCollection; }
            set
            {
                taskCollection = value;
                this.OnPropertyChanged(nameof(TaskCollectionOnUi));
            }
        }

        /// <summary>
        /// Builds a new list on every read, so callers get a snapshot that later adds or removals
        /// do not change.
        /// </summary>
        public ReadOnlyCollection<TaskItem> AllTasks
        {
            get { return taskDictionary.Values.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Set once per refresh tick with the summed speed of all tasks, and notifies on every set
        /// even when the value is unchanged.
        /// </summary>
        public long TotalDownloadSpeed
        {
            get { return downloadSpeedBytes; }
            set
            {
                downloadSpeedBytes = value;
                OnPropertyChanged("TotalDownloadSpeed");
            }
        }

        public long TotalUploadSpeed
        {
            get { return uploadSpeedBytes; }
            set
            {
                uploadSpeedBytes = value;
                OnPropertyChanged("TotalUploadSpeed");
            }
        }

        /// <summary>
        /// Exceptions are logged and not rethrown, because an unhandled exception in a thread-pool
        /// timer callback would end the process.
        /// </summary>
        public void RefreshAllTasksStatus(object a = null)
        {
            if (isRefreshing) return;
            isRefreshing = true;
            try
            {
            long totalDownload = 0;
            long totalUpload = 0;
            foreach (TaskItem item in taskDictionary.Values)
            {
                RefreshSingleTaskStatus(item, true);
                totalDownload += item.DownloadSpeed;
                totalUpload += item.UploadSpeed;
            }
            TotalDownloadSpeed = totalDownload;
            TotalUploadSpeed = totalUpload;
            // No free slot: with a maximum of 3 and 3 downloading, no waiting task starts this
            // tick.
            if (DownloadingTaskCount >= GlobalConfig.Connection.Config.MaxDownloadTaskCount)
            {
                isRefreshing = false;
                return;
            }
            // Fills only the free slots: with a maximum of 3 and 1 downloading, at most the first
            // 2 waiting tasks in enumeration order are started.
            var waitingTasks = taskDictionary.Values
                .Where(TaskStatusHelper.IsWaitingTask)
                .Take(GlobalConfig.Connection.Config.MaxDownloadTaskCount -
                      DownloadingTaskCount)
                .ToArray();
            if (!waitingTasks.Any())
            {
                isRefreshing = false;
                return;
            }
            StartTasks(waitingTasks);
            }
            catch (Exception ex)
            {
                Torlatro.Log.Logger.Warning(ex);
            }
            finally
            {
                // Runs on every path, including the early returns and an exception, so a failed
                // tick never blocks later ticks.
                isRefreshing = false;
            }
        }

        /// <summary>
        /// Unlike the sort properties there is no equality check, so setting the same index still
        /// rebuilds the collection. SearchText depends on this.
        /// </summary>
        public int SelectedTaskFilter
        {
            get { return taskFilterIndex; }
            set
            {
                taskFilterIndex = value;
                OnPropertyChanged(nameof(SelectedTaskFilter));
                RefreshTaskCollection();
            }
        }

        public TaskSortType SortType
        {
            get { return sortType; }
            set
            {
                // Skipping equal values avoids a rebuild when a binding writes back the same sort
                // type.
                if (sortType == value) return;
                sortType = value;
                OnPropertyChanged(nameof(SortType));
                RefreshTaskCollection();
            }
        }

        public bool SortAsAsc
        {
            get { return sortAscending; }
            set
            {
                // Same guard as SortType: writing back the current direction does not rebuild the
                // collection.
                if (sortAscending == value) return;
                sortAscending = value;
                OnPropertyChanged(nameof(SortAsAsc));
                RefreshTaskCollection();
            }
        }

        public string SearchText
        {
            get { return searchKeyword; }
            set
            {
                searchKeyword = value;
                OnPropertyChanged(nameof(SearchText));
                // The SelectedTaskFilter setter always calls RefreshTaskCollection, so every
                // change to the text rebuilds the collection, even when filter 4 is already
                // selected.
                SelectedTaskFilter = 4;
            }
        }
    }
}
