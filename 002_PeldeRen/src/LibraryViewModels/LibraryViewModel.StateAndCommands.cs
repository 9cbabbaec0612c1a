/*
 * Holds the state of a video library view: a list of files, a filtered collection for display,
 * grouping collections by name, duration and folder, and the commands the view binds to. The
 * constructor creates the collections and then calls Inject, which fills the three manager
 * properties. It then wires each command to a handler and reads the display type from global
 * configuration. Setting the selected grouping item queues a search on the UI thread.
 * BuildFolderTree turns file paths into nested folder nodes, and MatchesSearchText decides whether
 * an item fits the search text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using FirstFloor.ModernUI.Presentation;
using Torlatro.Injection;
using PeldeRen.Client.Pages.Library;
using App.UiDispatch;

namespace LibraryViewModels {
    partial class LibraryViewModel : Torlatro.Injection.ModernUI.InjectedNotifyPropertyChanged {
        List<VideoFile> allVideoFiles;
        ObservableCollection<VideoFile> displayedLibraryItemsWithFilter;
        bool isRefreshingLibrary = false;
        object refreshText;
        bool isGroupingEnabled = false;
        int displayType = 0;
        Func<VideoFile, bool> currentFilter;
        ILibraryManager libraryManager;
        IPlayListManager playListManager;
        IMatchManager matchManager;
        object searchText;
        ObservableCollection<GroupingItem> groupingByNameList;
        ObservableCollection<GroupingItem> groupingByDurationList;
        ObservableCollection<FolderGroupingItem> groupingByFolderList;
        /// <summary>
        /// Stored untyped, but the SelectedLibraryItem getter casts it to GroupingItem, so anything
        /// else stored here throws InvalidCastException when read.
        /// </summary>
        object groupingSelection;
        ICommand playCommand;
        ICommand searchCommand;
        ICommand openFolderCommand;
        ICommand removeFolderCommand;
        ICommand addToPlayListCommand;
        ICommand rescanFolderCommand;
        ICommand refreshMatchCommand;
        ICommand chooseMatchCommand;
        ICommand showDetailsCommand;
        ICommand addFolderCommand;
        /// <summary>
        /// Filled by the this.Inject() call in the constructor rather than by the caller.
        /// </summary>
        [Inject]
        public ILibraryManager LibraryManager {
            get => libraryManager;
            set => libraryManager = value;
        }
        [Inject]
        public IPlayListManager PlayListManager {
            get => playListManager;
            set => playListManager = value;
        }
        [Inject]
        public IMatchManager MatchManager {
            get => matchManager;
            set => matchManager = value;
        }
        /// <summary>
        /// Collections are created before Inject and commands after it, so handlers such as
        /// AddSelectedToPlayList run with PlayListManager already set.
        /// </summary>
        public LibraryViewModel() {
            displayedLibraryItemsWithFilter = new ObservableCollection<VideoFile>();
            groupingByNameList = new ObservableCollection<GroupingItem>();
            groupingByDurationList = new ObservableCollection<GroupingItem>();
            groupingByFolderList = new ObservableCollection<FolderGroupingItem>();
            this.Inject();
            PlayCommand = new RelayCommand(Play);
            SearchCommand = new RelayCommand(Search);
            SetOpenFolderCommand(new RelayCommand(OpenFolder));
            SetRemoveFolderCommand(new RelayCommand(RemoveFolder));
            AddToPlayListCommand = new RelayCommand(AddSelectedToPlayList);
            SetRescanFolderCommand(new RelayCommand(RescanFolder));
            RefreshMatchCommand = new RelayCommand(RefreshLibraryAsync);
            ChooseMatchCommand = new RelayCommand(ApplyMatchesAsync);
            DisplayType = Zensatec.Configuration.GlobalConfig.Library.Config.DisplayType;
            DisplayedLibraryItemsWithFilter = new ObservableCollection<VideoFile>();
            SetShowDetailsCommand(new RelayCommand(MatchFilesAsync));
            AddFolderCommand = new RelayCommand(AddFolder);
        }
        /// <summary>
        /// The setter stores the value and queues OnSelectedLibraryItemChanged on the UI thread at
        /// Normal priority, so the search runs later on the dispatcher rather than inside the
        /// setter.
        /// </summary>
        public GroupingItem SelectedLibraryItem {
            private get => (GroupingItem)groupingSelection;
            set {
                groupingSelection = value;
                DispatcherInvoker.InvokeOnUiThread(new Action(OnSelectedLibraryItemChanged), DispatcherPriority.Normal);
            }
        }
        Task LoadLibrariesAsync() {
            return ScanLocalDirectory();
        }
        /// <summary>
        /// The predicate defaults to null. A struct is given this owner, the predicate and a state
        /// of -1, then started through AsyncTaskMethodBuilder, and the builder's task is returned
        /// so callers can await it.
        /// </summary>
        Task RefreshLibrariesAsync(Func<VideoFile, bool> predicate = default) {
            var stateMachine = default(ApplyFilterStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.predicate = predicate;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        void AddFolder(object obj) {
            AddFolder();
        }
        /// <summary>
        /// The manually flag is passed straight to ReassignAllFile: ApplyMatchesAsync passes true
        /// and MatchFilesAsync leaves it false.
        /// </summary>
        Task AddFileCoreAsync(IEnumerable<VideoFile> videoFiles, bool manually = default) {
            return ReassignAllFile(videoFiles, manually);
        }
        void RescanFolder(object obj) {
            RefreshLibrary();
        }
        /// <summary>
        /// Only the first file is used. Explorer's /select switch opens its folder with the file
        /// highlighted, and a parameter that is not a non-empty List&lt;VideoFile&gt; does nothing.
        /// </summary>
        void OpenFolder(object obj) {
            if (obj is List<VideoFile> files && files.Any()) {
                Process.Start("explorer.exe", "/select,\"" + files[0].Path + "\"");
            }
        }
        void RemoveFolder(object obj) {
            RemoveFileAndDelTask(obj);
        }
        void AddSelectedToPlayList(object obj) {
            if (obj is List<VideoFile> files && files.Any()) {
                foreach (var file in files) {
                    AddFileToPlayList(PlayListManager, GetLibraryFilePath(file));
                }
            }
        }

        /// <summary>
        /// Uses AsyncVoidMethodBuilder, so no task is returned and the command caller cannot await
        /// its completion.
        /// </summary>
        void Play(object obj) {
            var stateMachine = default(LoadGroupsStateMachine);
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.obj = obj;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }
        void Search(object obj = null) {
            Search();
        }

        /// <summary>
        /// RefreshLibrary runs only after RefreshAsync has finished.
        /// </summary>
        async void RefreshLibraryAsync(object obj) {
            await RefreshAsync();
            RefreshLibrary(false, true, true, false, true);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the command parameter is not an
        /// IEnumerable&lt;VideoFile&gt;.
        /// </summary>
        async void ApplyMatchesAsync(object obj) {
            await AddFileCoreAsync((IEnumerable<VideoFile>)obj, true);
        }

        async void MatchFilesAsync(object obj) {
            await AddFileCoreAsync((IEnumerable<VideoFile>)obj);
        }

        void OnSelectedLibraryItemChanged() {
            Search();
        }

        /// <summary>
        /// For a path such as C:\Videos\Anime\ep1.mkv, the directory splits into C:, Videos and
        /// Anime, giving three nested nodes. Existing nodes are reused, so files sharing a folder
        /// share its node. Passing target extends an existing tree, and a null file list yields an
        /// empty tree.
        /// </summary>
        ObservableCollection<FolderGroupingItem> BuildFolderTree(IEnumerable<VideoFile> videoFiles, ObservableCollection<FolderGroupingItem> target = null) {
            var root = target ?? new ObservableCollection<FolderGroupingItem>();
            foreach (var videoFile in videoFiles ?? new VideoFile[0]) {
                var folders = Path.GetDirectoryName(videoFile.Path)
                    .Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries)
                    .ToArray();
                var level = root;
                var fullPath = new StringBuilder();
                foreach (var folderName in folders) {
                    var filter = new FolderFilter();
                    filter.folder = folderName;
                    // FullPath builds up level by level, with each segment followed by the
                    // resource string, so each node's path includes every ancestor.
                    fullPath.Append(filter.folder);
                    fullPath.Append(Resources2.StringResources.GetString(15388));
                    // The lookup only searches the current level, so the same folder name under
                    // different parents becomes separate nodes.
                    var item = level.FirstOrDefault(filter.MatchesFolder);
                    if (item == null) {
                        item = new FolderGroupingItem { FullPath = fullPath.ToString(), Title = filter.folder, Type = GroupingType.ByFolder };
                        // Id comes from the hash of FullPath, so it is the same for one path
                        // within a process, but different paths may collide.
                        item.Id = item.FullPath.GetHashCode();
                        level.Add(item);
                    }
                    level = item.Items;
                }
            }
            return root;
        }

        /// <summary>
        /// A null item never matches, and blank text matches every item. Otherwise a non-blank
        /// anime title is checked first and the file name second, both case-insensitively under the
        /// current culture.
        /// </summary>
        static bool MatchesSearchText(object item, object text) {
            if (item == null) return false;
            if (IsBlankText(text)) return true;
            if (!IsBlankText(GetAnimeTitle(item))
                && IndexOfText(GetAnimeTitle(item), text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                return true;
            return IndexOfText(GetLibraryFileName(item), text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
