/*
 * Keeps the library view model's video collections and grouping lists in step with the library
 * background worker. A refresh or import sets up a worker's processing flags, subscribes to its
 * add, delete and property-change events, and starts it. OnRefreshCompleted then unsubscribes and
 * clears the busy flag. Each changed video is given grouping keys and a sort string, and the name,
 * duration and folder grouping lists are rebuilt from them. Other members add library folders,
 * push unregistered files into the file cache and set up the sort order of the displayed view.
 */
using App.UiDispatch;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using PeldeRen.Client.Pages.Library;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Threading;

namespace LibraryViewModels
{
    internal partial class LibraryViewModel : Torlatro.Injection.ModernUI.InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Bindings are told only when the whole collection is replaced. So AddToGroupings builds
        /// new collections rather than changing the old ones in place.
        /// </summary>
        public ObservableCollection<VideoFile> DisplayedLibraryItemsWithFilter
        {
            get => displayedLibraryItemsWithFilter;
            set
            {
                displayedLibraryItemsWithFilter = value;
                OnPropertyChanged(nameof(DisplayedLibraryItemsWithFilter));
            }
        }

        public ObservableCollection<GroupingItem> GroupingByNameList
        {
            get => groupingByNameList;
            set
            {
                groupingByNameList = value;
                OnPropertyChanged(nameof(GroupingByNameList));
            }
        }

        public ObservableCollection<GroupingItem> GroupingByDurationList
        {
            get => groupingByDurationList;
            set
            {
                groupingByDurationList = value;
                OnPropertyChanged(nameof(GroupingByDurationList));
            }
        }

        public void RefreshLibrary(bool processFile = true, bool processMatch = true, bool processThumbnail = true, bool matchPreferCache = true, bool matchForceRefresh = false)
        {
            // IsRefreshingLibrary turns down overlapping refreshes. OnRefreshCompleted is what
            // sets it back to false.
            if (IsRefreshingLibrary)
            {
                LogInfo(GetLocalizedString(44482));
                return;
            }

            IsRefreshingLibrary = true;
            LogInfo(GetLocalizedString(44548));
            // Progress<T> captures the synchronization context it is made on. Status reports from
            // the worker thread therefore reach SetRefreshStatus on the creating thread.
            var inp = new Progress<string>(SetRefreshStatus);
            var bw = LibraryManager.GetBackgroundWorker(inp);

            SetProcessFile(bw, processFile);
            SetProcessMatch(bw, processMatch);
            SetProcessMatchPreferCache(bw, matchPreferCache);
            SetProcessMatchForceRefresh(bw, matchForceRefresh);
            SetProcessThumbnail(bw, processThumbnail);
            // These handlers are removed again in OnRefreshCompleted, so the view model stays
            // subscribed only while this worker runs.
            bw.VideoAdded += OnVideoAdded;
            bw.VideoDeleted += OnVideoDeleted;
            bw.VideoPropertyChanged += OnVideoPropertyChanged;
            AddWorkerFinishedHandler(bw, new EventHandler(OnRefreshCompleted));
            StartBackgroundWorker(bw);
        }

        public async Task ImportFilesAsync(params string[] filePaths)
        {
            // No handler is passed to this Progress, so progress reports from an import are
            // dropped.
            Progress<string> progress = new Progress<string>();
            var bw = LibraryManager.GetBackgroundWorker(progress);

            // Every processing stage is switched off, and the worker is started on the given paths
            // through StartFiles rather than StartBackgroundWorker.
            SetProcessFile(bw, false);
            SetProcessMatch(bw, false);
            SetProcessMatchPreferCache(bw, false);
            SetProcessMatchForceRefresh(bw, false);
            SetProcessThumbnail(bw, false);
            bw.VideoAdded += OnVideoAdded;
            bw.VideoDeleted += OnVideoDeleted;
            bw.VideoPropertyChanged += OnVideoPropertyChanged;
            AddWorkerFinishedHandler(bw, new EventHandler(OnRefreshCompleted));
            bw.StartFiles(filePaths);
        }

        public Task AddToLibraryFromLocal(string[] filePaths) => RefreshLibraryGrids(filePaths);

        private void OnVideoPropertyChanged(object sender, VideoUpdatedEventArgs e)
        {
            // Events with no args or no video file are ignored.
            if (e?.VideoFile is null) return;
            AddToGroupings(e.VideoFile);
        }

        private void OnRefreshCompleted(object sender, EventArgs e)
        {
            var bw = (ILibraryBackgroundWorker)sender;
            bw.VideoAdded -= OnVideoAdded;
            bw.VideoDeleted -= OnVideoDeleted;
            bw.VideoPropertyChanged -= OnVideoPropertyChanged;
            // A newly built EventHandler equals the one that was added because it has the same
            // target and method, so this removal succeeds.
            RemoveWorkerFinishedHandler(bw, new EventHandler(OnRefreshCompleted));
            if (!String.IsNullOrWhiteSpace(SearchText))
            {
                // The grouping selection is cleared on the UI thread only while a search text is
                // set.
                DispatcherInvoker.InvokeOnUiThread(new Action(ClearGroupingSelection), DispatcherPriority.Normal);
            }
            LogInfo(GetLocalizedString(44620));
            CollectGarbage();
            // This is reset last, so a new refresh cannot start before cleanup and logging have
            // finished.
            IsRefreshingLibrary = false;
        }

        public async Task RefreshAsync()
        {
            // Every caller refreshes before it imports; the first refresh loads the library, whose
            // lists the worker's handlers keep.
            await LoadLibrariesAsync();
            // The files task is started but not awaited yet, so loading the files and loading the
            // registered hashes overlap.
            var files = Zensatec.Cache.Library.Instance.GetFilesAsync();
            var hashes = await Zensatec.Cache.Library.Instance.GetRegisteredHashesAsync();
            // Only files whose upper-cased hash is not among the registered hashes are passed to
            // the cache.
            await UpdateCacheForFilesAsync((await files.ConfigureAwait(false)).Where(i => !hashes.Contains(i.Hash.ToUpper())).ToArray());
        }

        /// <summary>
        /// Enters the files into the library file cache, keyed by their library id.
        /// </summary>
        private Task UpdateCacheForFilesAsync(VideoFile[] videoFiles)
        {
            // The accessor is created on the calling thread and then used only inside the Task.Run
            // body.
            var accessor = new Zensatec.Cache.Accessor.Implementation.LibraryFileCacheAccessor();
            return Task.Run(() =>
            {
                foreach (var videoFile in videoFiles)
                {
                    // An existing entry with the same file id is reused, so calling this again for
                    // a file updates its entry instead of adding a second one.
                    var entity = accessor.FindByFileId(videoFile.Id) ?? accessor.CreateNewLibraryFile();
                    entity.FileId = videoFile.Id;
                    entity.Hash = videoFile.Hash;
                    entity.Name = videoFile.Name;
                    entity.Path = videoFile.Path;
                    entity.Size = videoFile.Size;
                    entity.Duration = videoFile.Duration;
                    entity.AnimeId = videoFile.AnimeId;
                    entity.EpisodeId = videoFile.EpisodeId;
                    entity.AnimeTitle = videoFile.AnimeTitle;
                    entity.EpisodeTitle = videoFile.EpisodeTitle;
                    entity.IsStandalone = videoFile.IsStandalone;
                    entity.Created = videoFile.Created;
                    entity.LastPlay = videoFile.LastPlay;
                    accessor.AddOrUpdate(entity);
                }
            });
        }

        private void AddToGroupings(params VideoFile[] libraryItems)
        {
            foreach (var videoFile in libraryItems)
            {
                var animeId = GetAnimeId(videoFile);
                var metadata = videoFile.GroupingMetadata;
                // Files with no positive anime id all get the name key int.MaxValue and so share
                // one group.
                metadata.Name = animeId <= 0 ? int.MaxValue : animeId;
                metadata.Duration = GetDurationBucket(videoFile.Duration);
                // The folder key is the hash code of the parent directory path, or 0 when there is
                // no parent.
                metadata.Folder = GetParentDirectory(GetLibraryFilePath(videoFile))?.GetHashCode() ?? 0;
                // The metadata is written back as a whole; if its type is a value type, this
                // assignment is what stores the new keys.
                videoFile.GroupingMetadata = metadata;

                // Ids are zero-padded to 10 characters so that text order matches numeric order.
                // For example, 42 becomes "0000000042", which sorts before "0000000100".
                SetSortString(videoFile, FormatString(GetLocalizedString(44692), new object[]
                {
                    IsBlankText(GetAnimeTitle(videoFile)) ? GetLocalizedString(13104) : GetLocalizedString(20492),
                    PadRightText(GetAnimeTitle(videoFile) ?? string.Empty, 20, ' '),
                    PadLeftText(GetAnimeId(videoFile).ToString(), 10, '0'),
                    PadLeftText(GetEpisodeId(videoFile).ToString(), 10, '0')
                }));

                // Groups are matched by Id only, so the first file seen for an anime sets that
                // group's title.
                if (!GroupingByNameList.Any(i => i.Id == videoFile.GroupingMetadata.Name))
                {
                    var nameItem = new GroupingItem();
                    SetGroupingItemId(nameItem, videoFile.GroupingMetadata.Name);
                    SetGroupingItemTitle(nameItem, GetAnimeTitle(videoFile));
                    SetGroupingItemType(nameItem, GroupingType.ByName);
                    GroupingByNameList = new ObservableCollection<GroupingItem>(GroupingByNameList.Concat(new[] { nameItem }).OrderBy(i => i.Title));
                }

                if (!GroupingByDurationList.Any(i => i.Id == videoFile.GroupingMetadata.Duration))
                {
                    var durationItem = new GroupingItem();
                    SetGroupingItemId(durationItem, videoFile.GroupingMetadata.Duration);
                    SetGroupingItemTitle(durationItem, GetDurationLabel(videoFile.GroupingMetadata.Duration));
                    SetGroupingItemType(durationItem, GroupingType.ByDuration);
                    // Duration groups are ordered by bucket number, so the Unknown bucket
                    // (int.MaxValue) comes last.
                    GroupingByDurationList = new ObservableCollection<GroupingItem>(GroupingByDurationList.Concat(new[] { durationItem }).OrderBy(i => i.Id));
                }
            }

            // The folder tree is rebuilt once after the loop, from the whole batch and the current
            // folder list.
            GroupingByFolderList = BuildFolderTree(libraryItems, GroupingByFolderList);
        }

        private int GetDurationBucket(int? value)
        {
            // A missing or non-positive duration goes to the int.MaxValue bucket, which
            // GetDurationLabel shows as Unknown.
            if (value is null || value <= 0) return int.MaxValue;

            var t = value.Value;
            // Buckets are half-open ranges. For example, 900 gives 2 because 600 ≤ 900 < 1200, and
            // 3600 or more gives 5.
            if (t > 0 && t < 60) return 0;
            if (t >= 60 && t < 600) return 1;
            if (t >= 600 && t < 1200) return 2;
            if (t >= 1200 && t < 1800) return 3;
            if (t >= 1800 && t < 3600) return 4;
            return 5;
        }

        private string GetDurationLabel(int grade)
        {
            switch (grade)
            {
                case 0: return Locale.Resources.Library_GroupBy_Duration_Less1;
                case 1: return Locale.Resources.Library_GroupBy_Duration_1To10;
                case 2: return Locale.Resources.Library_GroupBy_Duration_10To20;
                case 3: return Locale.Resources.Library_GroupBy_Duration_20To30;
                case 4: return Locale.Resources.Library_GroupBy_Duration_30To60;
                case 5: return Locale.Resources.Library_GroupBy_Duration_More1h;
                default: break;
            }

            // Any grade outside 0 to 5 other than int.MaxValue falls through to the over-one-hour
            // label.
            if (grade == int.MaxValue) return Locale.Resources.Library_GroupBy_Duration_Unknown;

            return Locale.Resources.Library_GroupBy_Duration_More1h;
        }

        public bool AddLibraryFolder3()
        {
            var config = Zensatec.Configuration.GlobalConfig.Library;
            // The HashSet drops duplicates, so picking a folder already listed saves the same list
            // again and still returns true.
            var paths = new HashSet<string>(config.Config.LibraryFolders ?? new string[0]);
            var dialog = new FolderBrowserDialog()
            {
                ShowNewFolderButton = true,
                Description = PeldeRen.Client.Properties.Resources.ShY7esCUtw()
            };

            // Only Cancel stops the method; any other dialog result goes on to add the selected
            // path.
            if (dialog.ShowDialog() == DialogResult.Cancel) return false;
            var dir = dialog.SelectedPath;

            paths.Add(dir);
            config.Config.LibraryFolders = paths.ToArray();
            SaveLibrarySettings(config);
            return true;
        }

        public void RefreshOnLoad()
        {
            LogInfo(GetLocalizedString(44824));
            if (IsRefreshingLibrary) return;
            // A refresh runs only when the manager's file-changed flag is set. The flag is cleared
            // before the refresh starts.
            if (!GetFileChangedFlag(LibraryManager)) return;
            SetFileChangedFlag(LibraryManager, false);
            RefreshLibrary(true, true, true, true, false);
        }

        public async Task ImportVideosAsync(IEnumerable<VideoFile> videoFiles)
        {
            // Removal happens under a lock on allVideoFiles. Hashes are compared upper-cased, so
            // differences in letter case still match.
            lock (allVideoFiles)
            {
                var hashes = new HashSet<string>(videoFiles.Select(i => i.Hash.ToUpper()));
                allVideoFiles.RemoveAll(i => hashes.Contains(i.Hash.ToUpper()));
            }

            // File processing and matching are turned off here, while thumbnails and
            // cache-preferred matching keep their default of true.
            RefreshLibrary(false, false);
        }

        private void ApplyGroupingAndSorting()
        {
            GetCollectionView().Culture = CultureInfo.CurrentUICulture;
            // Existing grouping and sorting are cleared first, so calling this again does not pile
            // up descriptions.
            GetCollectionView().GroupDescriptions.Clear();
            GetCollectionView().SortDescriptions.Clear();
            // The sort uses the anime-id name key, so files without an anime id (int.MaxValue)
            // come last.
            GetCollectionView().SortDescriptions.Add(new SortDescription("GroupingMetadata.Name", ListSortDirection.Ascending));
        }

        private CollectionView GetCollectionView()
        {
            // This returns the default view WPF keeps for the current collection. Once
            // DisplayedLibraryItemsWithFilter is replaced, the view belongs to the new collection.
            return (CollectionView)CollectionViewSource.GetDefaultView(DisplayedLibraryItemsWithFilter);
        }
    }
}
