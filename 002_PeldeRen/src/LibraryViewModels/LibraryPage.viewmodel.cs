/*
 * Partial view model for the library page. It exposes bindable state that raises change
 * notifications, holds the page's command slots, and filters the video list. Search picks a
 * predicate from the current grouping selection and rebuilds DisplayedLibraryItemsWithFilter from
 * allVideoFiles, sorted by a GroupingSelectors key. The Matches predicates read SearchText and
 * groupingSelection when LINQ evaluates them, and the new collection enumerates the query at once,
 * so both values must be set before Search is called. The many static helpers cast object
 * arguments to concrete types and forward to a single member, so an argument of the wrong type
 * throws InvalidCastException.
 */
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using PeldeRen.Client.Pages.Library;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Resources2;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace LibraryViewModels
{
    internal partial class LibraryViewModel : InjectedNotifyPropertyChanged
    {
        public ObservableCollection<FolderGroupingItem> GroupingByFolderList
        {
            get => groupingByFolderList; set
            {
                groupingByFolderList = value;
                // The notified property name is looked up by resource id rather than taken from
                // nameof, so a binding on this list only refreshes if that resource resolves to
                // the property's name.
                OnPropertyChanged(StringResources.GetString(45084));
            }
        }

        public ICommand PlayCommand
        {
            // The command properties in this class raise no PropertyChanged, so a binding that has
            // already read a command is not told when it is replaced.
            get => playCommand; set => playCommand = value;
        }

        public ICommand SearchCommand
        {
            get => searchCommand; set => searchCommand = value;
        }

        /// <summary>
        /// This command is exposed through a method pair rather than a property, so a property-path
        /// binding cannot reach it and code must call the getter and setter directly.
        /// </summary>
        public ICommand GetOpenFolderCommand()
        {
            return openFolderCommand;
        }

        public void SetOpenFolderCommand(ICommand value)
        {
            openFolderCommand = value;
        }

        public ICommand GetRemoveFolderCommand()
        {
            return removeFolderCommand;
        }

        public void SetRemoveFolderCommand(ICommand value)
        {
            removeFolderCommand = value;
        }

        public ICommand AddToPlayListCommand
        {
            get => addToPlayListCommand; set => addToPlayListCommand = value;
        }

        public ICommand GetRescanFolderCommand()
        {
            return rescanFolderCommand;
        }

        public void SetRescanFolderCommand(ICommand value)
        {
            rescanFolderCommand = value;
        }

        public ICommand RefreshMatchCommand
        {
            get => refreshMatchCommand; set => refreshMatchCommand = value;
        }

        public ICommand ChooseMatchCommand
        {
            get => chooseMatchCommand; set => chooseMatchCommand = value;
        }

        public ICommand GetShowDetailsCommand()
        {
            return showDetailsCommand;
        }

        public void SetShowDetailsCommand(ICommand value)
        {
            showDetailsCommand = value;
        }

        public ICommand AddFolderCommand
        {
            get => addFolderCommand; set => addFolderCommand = value;
        }

        public bool IsRefreshingLibrary
        {
            get => isRefreshingLibrary; set
            {
                isRefreshingLibrary = value;
                OnPropertyChanged(nameof(IsRefreshingLibrary));
            }
        }

        public string RefreshText
        {
            // The backing field is cast to string on every read, so it must hold a string or null.
            get => (string)refreshText; set
            {
                refreshText = value;
                OnPropertyChanged(nameof(RefreshText));
            }
        }

        public int DisplayType
        {
            get => displayType; set
            {
                displayType = value;
                OnPropertyChanged(nameof(DisplayType));
                // Each assignment writes the value into the library configuration and saves it,
                // even when the value has not changed.
                GlobalConfig.Library.Config.DisplayType = displayType;
                SaveLibrarySettings(GlobalConfig.Library);
            }
        }

        public string SearchText
        {
            get => (string)searchText; set
            {
                searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        /// <summary>
        /// 搜索框过滤器
        /// </summary>
        private bool searchFilter(VideoFile libraryItem)
        {
            // This is the same test as MatchesSearchOnly: a match against SearchText only, with no
            // grouping condition.
            return AreEqual(libraryItem, SearchText);
        }

        private void Search()
        {
            // With no grouping selected, only the search text filters and items are ordered by
            // GetSortString.
            if (groupingSelection is null)
            {
                currentFilter = MatchesSearchOnly;
                DisplayedLibraryItemsWithFilter = new ObservableCollection<VideoFile>(allVideoFiles.Where(currentFilter).OrderBy(GroupingSelectors.Instance.GetSortString));
                return;
            }

            // For a grouping type outside these three cases nothing is assigned, so currentFilter
            // and the displayed list keep their previous values.
            switch (GetGroupingItemType(groupingSelection))
            {
                case GroupingType.ByName:
                    // For example, a selected grouping item with Id 3 keeps only files that match
                    // the search text and whose GroupingMetadata.Name equals 3.
                    currentFilter = MatchesFolderGroup;
                    DisplayedLibraryItemsWithFilter = new ObservableCollection<VideoFile>(allVideoFiles.Where(currentFilter).OrderBy(GroupingSelectors.Instance.GetSortKey));
                    break;

                case GroupingType.ByDuration:
                    currentFilter = MatchesDurationGroup;
                    DisplayedLibraryItemsWithFilter = new ObservableCollection<VideoFile>(allVideoFiles.Where(currentFilter).OrderBy(GroupingSelectors.Instance.GetSortLabel));
                    break;

                // This branch relies on groupingSelection being a FolderGroupingItem, because
                // MatchesFolderPath casts it with as and reads its FullPath.
                case GroupingType.ByFolder:
                    currentFilter = MatchesFolderPath;
                    DisplayedLibraryItemsWithFilter = new ObservableCollection<VideoFile>(allVideoFiles.Where(currentFilter).OrderBy(GroupingSelectors.Instance.GetSortText));
                    break;
            }
        }

        private bool MatchesSearchOnly(VideoFile libraryItem)
        {
            return AreEqual(libraryItem, SearchText);
        }

        private bool MatchesFolderGroup(VideoFile libraryItem)
        {
            return AreEqual(libraryItem, SearchText) && libraryItem.GroupingMetadata.Name == GetGroupingItemId(groupingSelection);
        }

        private bool MatchesDurationGroup(VideoFile libraryItem)
        {
            return AreEqual(libraryItem, SearchText) && libraryItem.GroupingMetadata.Duration == GetGroupingItemId(groupingSelection);
        }

        private bool MatchesFolderPath(VideoFile libraryItem)
        {
            // The prefix test ignores case under the current culture, so files in subfolders also
            // match. For example, folder C:\Videos keeps C:\Videos\A\ep1.mkv.
            return AreEqual(libraryItem, SearchText)
                && StringStartsWith(GetLibraryFilePath(libraryItem), GetFolderFullPath(groupingSelection as FolderGroupingItem), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// 绑定到「按时间分组」的方法
        /// </summary>
        private GroupingItem CreateDurationGroupItem(VideoFile l)
        {
            // The item's Id is the raw duration value and its title is the label built from it.
            // Its type is ByDuration, so selecting it sends Search to MatchesDurationGroup, which
            // compares that Id with each file's duration.
            GroupingItem groupingItem = new GroupingItem();
            SetGroupingItemId(groupingItem, l.GroupingMetadata.Duration);
            SetGroupingItemTitle(groupingItem, GetDurationLabel(l.GroupingMetadata.Duration));
            SetGroupingItemType(groupingItem, GroupingType.ByDuration);
            return groupingItem;
        }

        private void SetRefreshStatus(string text)
        {
            // Both refresh setters write through RefreshText so the UI is notified of the change.
            RefreshText = text;
        }

        private void SetRefreshMessage(string text)
        {
            RefreshText = text;
        }

        private void ClearGroupingSelection()
        {
            // Sets SelectedLibraryItem to null, which goes through its setter.
            SelectedLibraryItem = null;
        }

        internal static object GetLibraryFilePath(object file)
        {
            // The argument must be a LibraryFile or the cast throws.
            return ((LibraryFile)file).Path;
        }

        internal static bool AddFileToPlayList(object playListManager, object path)
        {
            return ((IPlayListManager)playListManager).AddFile((string)path);
        }

        internal static bool IsBlankText(object text)
        {
            // Returns true for null, empty or whitespace-only text.
            return string.IsNullOrWhiteSpace((string)text);
        }

        internal static object GetAnimeTitle(object videoFile)
        {
            return ((VideoFile)videoFile).AnimeTitle;
        }

        internal static int IndexOfText(object text, object value, StringComparison comparison)
        {
            // Returns -1 when value does not occur in text.
            return ((string)text).IndexOf((string)value, comparison);
        }

        internal static object GetLibraryFileName(object file)
        {
            return ((LibraryFile)file).Name;
        }

        internal static object GetLocalizedString(int id)
        {
            return StringResources.GetString(id);
        }

        internal static void LogInfo(object message)
        {
            // The message is cast to string before it is passed to Logger.Info.
            Logger.Info((string)message);
        }

        internal static void SetProcessFile(object worker, bool value)
        {
            ((ILibraryBackgroundWorker)worker).ProcessFile = value;
        }

        internal static void SetProcessMatch(object worker, bool value)
        {
            ((ILibraryBackgroundWorker)worker).ProcessMatch = value;
        }

        internal static void SetProcessMatchPreferCache(object worker, bool value)
        {
            ((ILibraryBackgroundWorker)worker).ProcessMatchPreferCache = value;
        }

        internal static void SetProcessMatchForceRefresh(object worker, bool value)
        {
            ((ILibraryBackgroundWorker)worker).ProcessMatchForceRefresh = value;
        }

        internal static void SetProcessThumbnail(object worker, bool value)
        {
            ((ILibraryBackgroundWorker)worker).ProcessThumbnail = value;
        }

        internal static void AddWorkerFinishedHandler(object worker, object handler)
        {
            ((ILibraryBackgroundWorker)worker).WorkerFinished += (EventHandler)handler;
        }

        internal static void StartBackgroundWorker(object worker)
        {
            ((ILibraryBackgroundWorker)worker).Start();
        }

        internal static object GetVideoFile(object args)
        {
            // The argument must be a VideoUpdatedEventArgs.
            return ((VideoUpdatedEventArgs)args).VideoFile;
        }

        internal static void RemoveWorkerFinishedHandler(object worker, object handler)
        {
            ((ILibraryBackgroundWorker)worker).WorkerFinished -= (EventHandler)handler;
        }

        /// <summary>
        /// Forces a blocking collection of every generation, which can pause the UI thread if
        /// called from it.
        /// </summary>
        internal static void CollectGarbage() => GC.Collect();

        internal static int GetAnimeId(object videoFile) => ((VideoFile)videoFile).AnimeId;

        internal static long GetEpisodeId(object videoFile) => ((VideoFile)videoFile).EpisodeId;

        /// <summary>
        /// Path.GetDirectoryName returns null for a root path or for null input.
        /// </summary>
        internal static string GetParentDirectory(object path) => System.IO.Path.GetDirectoryName((string)path);

        internal static void SetSortString(object videoFile, object text) => GroupingSelectors.SetSortString((VideoFile)videoFile, (string)text);

        /// <summary>
        /// The object array is passed as the format arguments, and a placeholder index beyond its
        /// length throws FormatException.
        /// </summary>
        internal static string FormatString(object format, object[] args) => string.Format((string)format, args);

        /// <summary>
        /// Pads on the right to the given total width and leaves the text unchanged when it is
        /// already that long or longer.
        /// </summary>
        internal static string PadRightText(object text, int width, char padding) => ((string)text).PadRight(width, padding);

        internal static string PadLeftText(object text, int width, char padding) => ((string)text).PadLeft(width, padding);

        /// <summary>
        /// The item must be a GroupingItem or the cast throws.
        /// </summary>
        internal static void SetGroupingItemId(object item, int id) => ((GroupingItem)item).Id = id;

        internal static void SetGroupingItemTitle(object item, object title) => ((GroupingItem)item).Title = (string)title;

        internal static void SetGroupingItemType(object item, GroupingType type) => ((GroupingItem)item).Type = type;

        /// <summary>
        /// The Id read here is what the folder and duration predicates compare with each file's
        /// metadata.
        /// </summary>
        internal static int GetGroupingItemId(object item) => ((GroupingItem)item).Id;

        internal static GroupingType GetGroupingItemType(object item) => ((GroupingItem)item).Type;

        internal static string GetFolderFullPath(FolderGroupingItem item) => item.FullPath;

        internal static bool StringStartsWith(object text, object value, StringComparison comparison) => ((string)text).StartsWith((string)value, comparison);

        /// <summary>
        /// Despite its name, this does not test equality: it applies the search-text match from
        /// MatchesSearchText, which every filter predicate shares.
        /// </summary>
        internal static bool AreEqual(VideoFile libraryItem, string text) => MatchesSearchText(libraryItem, text);

        /// <summary>
        /// Writes the whole library configuration through its manager's Save.
        /// </summary>
        internal static void SaveLibrarySettings(ConfigurationManager<LibrarySettings> config) => config.Save();

        /// <summary>
        /// Reads and writes the library manager's file-changed flag, casting the argument to
        /// ILibraryManager.
        /// </summary>
        internal static bool GetFileChangedFlag(object libraryManager) => ((ILibraryManager)libraryManager).IsFileChanged;

        internal static void SetFileChangedFlag(object libraryManager, bool value) => ((ILibraryManager)libraryManager).IsFileChanged = value;
    }
}
