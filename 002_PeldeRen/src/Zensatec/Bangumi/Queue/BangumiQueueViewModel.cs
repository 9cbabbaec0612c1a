/*
 * Loads the user's bangumi queue and splits it into three bindable lists, each with its own
 * visibility flag: entries last watched within the past three months, entries last watched
 * earlier, and unwatched entries. LoadQueueAsync fetches the queue from the user manager and
 * initializes the library manager. It then marks each episode of the watched entries with whether
 * a local video file exists, and rebuilds all three lists. RefreshCommand reruns that load.
 * IsLoading is the shared busy flag for loading and play-history calls, and both injected managers
 * must be set before any method runs.
 */
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using FirstFloor.ModernUI.Presentation;
using Zensatec.Entity.Model;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Zensatec.Bangumi.Queue
{
    internal class BangumiQueueViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Filled in by injection; every method that uses it dereferences it without a null check.
        /// </summary>
        [Inject]
        public IUserManager UserManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.userManager;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.userManager = value;
            }
        }

        /// <summary>
        /// Filled in by injection; LoadQueueAsync initializes it before any file lookups it makes.
        /// </summary>
        [Inject]
        public ILibraryManager LibraryManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.libraryManager;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.libraryManager = value;
            }
        }

        /// <summary>
        /// A plain flag rather than a count, so when two operations overlap, whichever finishes
        /// first sets it back to false.
        /// </summary>
        public bool IsLoading
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.isLoading;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.isLoading = value;
                base.OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Replaced with a new collection on each load rather than cleared, so the change
        /// notification is what makes the view rebind.
        /// </summary>
        public ObservableCollection<BangumiQueueDetailsV2> Last3MonthBangumiList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.last3MonthBangumiList;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.last3MonthBangumiList = value;
                this.OnPropertyChanged("Last3MonthBangumiList");
            }
        }

        /// <summary>
        /// Computed only when LoadQueueAsync runs; RemoveFromQueues does not recompute it, so it
        /// stays true if removals empty the list.
        /// </summary>
        public bool IsLast3MonthBangumiListVisible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.isLast3MonthBangumiListVisible;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.isLast3MonthBangumiListVisible = value;
                base.OnPropertyChanged("IsLast3MonthBangumiListVisible");
            }
        }

        public ObservableCollection<BangumiQueueDetailsV2> OlderBangumiList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.olderBangumiList;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.olderBangumiList = value;
                this.OnPropertyChanged("OlderBangumiList");
            }
        }

        public bool IsOlderBangumiListVisible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.isOlderBangumiListVisible;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.isOlderBangumiListVisible = value;
                base.OnPropertyChanged("IsOlderBangumiListVisible");
            }
        }

        public ObservableCollection<BangumiQueueDetailsV2> UnwatchedBangumiList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.unwatchedBangumiList;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.unwatchedBangumiList = value;
                this.OnPropertyChanged("UnwatchedBangumiList");
            }
        }

        public bool IsUnwatchedBangumiListVisible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.isUnwatchedBangumiListVisible;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.isUnwatchedBangumiListVisible = value;
                base.OnPropertyChanged("IsUnwatchedBangumiListVisible");
            }
        }

        /// <summary>
        /// Each read creates a new RelayCommand whose execution runs OnRefresh.
        /// </summary>
        public ICommand RefreshCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new RelayCommand(new Action<object>(this.OnRefresh), null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task LoadQueueAsync()
        {
            try
            {
                try
                {
                    // Set inside the try so that the finally block below always clears it,
                    // whatever fails.
                    this.IsLoading = true;
                    BangumiQueueDetailsResponseV2 response = await this.UserManager.GetBangumiQueueDetails();
                    // Awaited before the per-episode lookups below, which query this same manager.
                    await this.LibraryManager.Initialize();

                    // Only episodes of bangumiList are flattened, so entries in
                    // unwatchedBangumiList never get their file flag set. A null response or a
                    // null list yields null here, which is replaced by an empty array.
                    IEnumerable<BangumiQueueEpisodeV2> episodes = response?.bangumiList?.SelectMany((BangumiQueueDetailsV2 a) => a.episodes);
                    if (episodes == null)
                    {
                        episodes = new BangumiQueueEpisodeV2[0];
                    }
                    foreach (BangumiQueueEpisodeV2 episode in episodes)
                    {
                        // Lookups run one at a time, each awaited in turn. The flag is written
                        // onto the response's own episode objects, which the lists built below
                        // contain.
                        VideoFile video = await this.LibraryManager.FindVideoFileByEpisodeId(episode.episodeId);
                        episode.IsLibraryFileExists = (video != null);
                    }

                    // DateTime.Now is read for each entry, and the new ObservableCollection
                    // enumerates this query at once. For example, if now is 15 June, the cutoff is
                    // 15 March: an entry watched on 20 March lands here, while one watched exactly
                    // on 15 March fails the strict comparison and goes to the older list.
                    IEnumerable<BangumiQueueDetailsV2> recent = response?.bangumiList?.Where((BangumiQueueDetailsV2 a) => DateTime.Now.AddMonths(-3) < a.lastWatched);
                    if (recent == null)
                    {
                        recent = new BangumiQueueDetailsV2[0];
                    }
                    this.Last3MonthBangumiList = new ObservableCollection<BangumiQueueDetailsV2>(recent);
                    this.IsLast3MonthBangumiListVisible = this.Last3MonthBangumiList.Any<BangumiQueueDetailsV2>();

                    // The comparison is the complement of the one above, so each watched entry
                    // lands in one of the two lists.
                    IEnumerable<BangumiQueueDetailsV2> older = response?.bangumiList?.Where((BangumiQueueDetailsV2 a) => DateTime.Now.AddMonths(-3) >= a.lastWatched);
                    if (older == null)
                    {
                        older = new BangumiQueueDetailsV2[0];
                    }
                    this.OlderBangumiList = new ObservableCollection<BangumiQueueDetailsV2>(older);
                    this.IsOlderBangumiListVisible = this.OlderBangumiList.Any<BangumiQueueDetailsV2>();

                    // Taken as returned, with no date split and no library lookup.
                    IEnumerable<BangumiQueueDetailsV2> unwatched = response?.unwatchedBangumiList;
                    if (unwatched == null)
                    {
                        unwatched = new BangumiQueueDetailsV2[0];
                    }
                    this.UnwatchedBangumiList = new ObservableCollection<BangumiQueueDetailsV2>(unwatched);
                    this.IsUnwatchedBangumiListVisible = this.UnwatchedBangumiList.Any<BangumiQueueDetailsV2>();
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed. Lists assigned before the failing step
                    // keep their new contents, and the later lists keep whatever they held before.
                    Logger.Warning(ex, "Handle bangumi list fails.", "UiException", 149);
                }
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// Resolves an episode id to a local file and, if one is found, raises a LoadEvent carrying
        /// that single path. When no file is found, it does nothing. Exceptions are not caught
        /// here, and IsLoading is left untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task LoadEpisodeFileAsync(long episodeId)
        {
            VideoFile result = await this.LibraryManager.FindVideoFileByEpisodeId(episodeId);
            if (result != null)
            {
                await EventBaseExtension.Invoke<LoadEvent>(new LoadEvent(new string[]
                {
                    result.Path
                }), null);
            }
        }

        /// <summary>
        /// Reports the outcome as a bool instead of throwing: true once the history call completes,
        /// and false after logging any exception from it. IsLoading is held for the duration of the
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<bool> AddPlayHistoryAsync(long episodeId)
        {
            this.IsLoading = true;
            try
            {
                await this.UserManager.AddPlayHistory(episodeId);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "Process play history fails.", "UiException", 174);
                return false;
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// Removes the entry from every list that holds it. ObservableCollection.Remove removes the
        /// first equal item and does nothing when the item is absent. The null checks cover calls
        /// made before the first load has assigned the lists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveFromQueues(BangumiQueueDetailsV2 bangumi)
        {
            ObservableCollection<BangumiQueueDetailsV2> observableCollection = this.Last3MonthBangumiList;
            if (observableCollection != null)
            {
                observableCollection.Remove(bangumi);
            }
            observableCollection = this.OlderBangumiList;
            if (observableCollection != null)
            {
                observableCollection.Remove(bangumi);
            }
            observableCollection = this.UnwatchedBangumiList;
            if (observableCollection != null)
            {
                observableCollection.Remove(bangumi);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BangumiQueueViewModel()
        {
        }

        /// <summary>
        /// Declared async void to fit the command's Action signature, and the command parameter is
        /// ignored. LoadQueueAsync catches its own exceptions from the queue handling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnRefresh(object parameter)
        {
            await this.LoadQueueAsync();
        }

        private IUserManager userManager;

        private ILibraryManager libraryManager;

        private bool isLoading;

        /// <summary>
        /// These backing fields stay null until LoadQueueAsync reaches their assignments.
        /// </summary>
        private ObservableCollection<BangumiQueueDetailsV2> last3MonthBangumiList;

        private bool isLast3MonthBangumiListVisible;

        private ObservableCollection<BangumiQueueDetailsV2> olderBangumiList;

        private bool isOlderBangumiListVisible;

        private ObservableCollection<BangumiQueueDetailsV2> unwatchedBangumiList;

        private bool isUnwatchedBangumiListVisible;
    }
}
