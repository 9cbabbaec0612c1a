/*
 * Keeps the signed-in user's favorites for a view that searches, filters and sorts them.
 * RefreshFavoritesAsync fetches the favorites through the injected user manager, maps each one to
 * a watchlist item and stores the full list in allFavorites. Search text, display flags and sort
 * state are each applied by ApplyFilter, which rebuilds FavoriteCollection from that list.
 * Commands let the view refresh, add a favorite through a search dialog, or re-sort what is shown.
 */
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Presentation;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PeldeRen.Client.Pages.User
{
    class UserFavoriteControlViewModel : InjectedNotifyPropertyChanged
    {


        [Inject]
        public Zensatec.ClientModel.IUserManager UserManager { get; set; }
        private bool isUserFavoriteRefreshing;
        /// <summary>
        /// Raises change notification so the view can reflect when a fetch is running;
        /// RefreshFavoritesAsync also reads it to reject overlapping fetches.
        /// </summary>
        public bool IsUserFavoriteRefreshing { get{ return isUserFavoriteRefreshing; } set{ isUserFavoriteRefreshing = value; OnPropertyChanged((string)GetString(38516)); } }
        private ObservableCollection<AnimeList.WatchlistItem> favoriteCollection;
        public ObservableCollection<AnimeList.WatchlistItem> FavoriteCollection 
        { 
            get 
            { 
                return favoriteCollection; 
            } 
            set 
            { 
                favoriteCollection = value; OnPropertyChanged((string)GetString(38568));
            } 
        }
        /// <summary>
        /// Unfiltered list from the last successful fetch; filters are always applied to it, so
        /// clearing or narrowing the shown collection loses nothing.
        /// </summary>
        System.Collections.Generic.List<AnimeList.WatchlistItem> allFavorites;
        private object searchText;
        private ModeFlags.ModeFlag displayType;
        /// <summary>
        /// Setting the flags re-runs ApplyFilter at once, so the shown collection follows every
        /// change.
        /// </summary>
        public ModeFlags.ModeFlag DisplayType { private get { return displayType; } set {
                displayType = value; OnPropertyChanged((string)GetString(38608));
                ApplyFilter();
            } }

        /// <summary>
        /// Item1 is the sort key and Item2 the direction flag; setting it does not re-sort, so the
        /// view must then run SortCommand or trigger a filter.
        /// </summary>
        public Tuple<string, bool> GetSortState(){return sortState;}public void SetSortState(Tuple<string, bool> state){sortState = state;}private Tuple<string, bool> sortState;
        public ICommand RefreshCommand { get; set; }
        public ICommand AddNewFavoriteCommand { get; set; }
        public UserFavoriteControlViewModel()
        {

            InitializeModule();
            displayType = ModeFlags.ModeFlag.None;
            // Default sort uses the favorite date key with the flag false, which takes the
            // OrderByDescending branch in SortFavorites.
            sortState = new Tuple<string, bool>((string)GetString(38462), false);
            RefreshCommand = new RelayCommand(Refresh);
            AddNewFavoriteCommand = new RelayCommand(AddNewFavorite);
            SortCommand = new RelayCommand(Sort);
            // Started without awaiting; the result appears later through FavoriteCollection.
            RefreshFavoritesAsync();
        }
        private void SortFavorites(IEnumerable<AnimeList.WatchlistItem> items)
        {
            bool descending = GetSortState().Item2;
            string sortKey = GetSortState().Item1;
            // Every key except the title key breaks ties by title. A key matching no branch leaves
            // the items in their incoming order.
            if (sortKey == (string)GetString(38462))
            {
                if (descending)
                    items = items.OrderBy(vi => vi.FavoriteDate).ThenBy(vi => vi.AnimeTitle);
                else
                    items = items.OrderByDescending(vi => vi.FavoriteDate).ThenBy(vi => vi.AnimeTitle);
            }
            else if (sortKey == (string)GetString(38474))
            {
                if (descending)
                    items = items.OrderBy(vi => vi.StartDate).ThenBy(vi => vi.AnimeTitle);
                else
                    items = items.OrderByDescending(vi => vi.StartDate).ThenBy(vi => vi.AnimeTitle);
            }
            else if (sortKey == (string)GetString(3668))
            {
                if (descending)
                    items = items.OrderBy(vi => vi.AnimeTitle);
                else
                    items = items.OrderByDescending(vi => vi.AnimeTitle);
            }
            else if (sortKey == (string)GetString(38484))
            {
                if (descending)
                    items = items.OrderBy(vi => vi.Rating).ThenBy(vi => vi.AnimeTitle);
                else
                    items = items.OrderByDescending(vi => vi.Rating).ThenBy(vi => vi.AnimeTitle);
            }
            else if (sortKey == (string)GetString(38496))
            {
                if (descending)
                    items = items.OrderBy(vi => vi.UserRating).ThenBy(vi => vi.AnimeTitle);
                else
                    items = items.OrderByDescending(vi => vi.UserRating).ThenBy(vi => vi.AnimeTitle);
            }
            // Replaces the collection instead of reordering it, so the view binds to a new
            // instance each time.
            FavoriteCollection = new ObservableCollection<AnimeList.WatchlistItem>(items);
        }

        private async void AddNewFavorite(object parameter)
        {
            // Refreshes only when the dialog returns true; cancelling leaves the list as it is.
            if (WindowExtensions.ShowDialogEx(new AnimeSearch.SearchWindow()) == true)
                await RefreshFavoritesAsync();
        }
        public async Task RefreshFavoritesAsync()
        {
            // Returns at once if not logged in or if a fetch is already running, so repeated
            // refresh commands do not overlap.
            if (UserManager.Status.LoginStatus == Zensatec.ClientModel.LoginStatus.LoggedIn && IsUserFavoriteRefreshing == false)
            {
                IsUserFavoriteRefreshing = true;
                try
                {
                    // ConfigureAwait(true) resumes on the captured context, so the following
                    // collection updates run where the awaiting call started.
                    var fs = await UserManager.GetFavorites(false).ConfigureAwait(true);
                    allFavorites = fs.Select(f =>
                    {
                        return new AnimeList.WatchlistItem()
                        {
                            AnimeId = f.animeId,
                            AnimeTitle = f.animeTitle,
                            EpisodeTotal = f.episodeTotal,
                            EpisodeWatched = f.episodeWatched,
                            ImageUrl = f.imageUrl,
                            IsOnAir = f.isOnAir,
                            FavoriteDate = f.lastFavoriteTime,
                            StartDate = f.startDate,
                            FavoriteStatus = f.favoriteStatus,
                            UserRating = f.userRating / 2,
                            Rating = f.rating
                        };
                    }).ToList();
                    await Task.FromResult(0);
                    ApplyFilter();
                }
                catch (Exception ex)
                {
                    // On failure the error is logged and allFavorites and the shown collection
                    // keep their previous contents.
                    Torlatro.Log.Logger.Warning(ex, (string)GetString(8402), (string)GetString(79074), 134);
                }
                // Reset after both success and a caught failure, so later refreshes are allowed
                // again.
                IsUserFavoriteRefreshing = false;
            }
        }
        private void ApplyFilter()
        {
            // Nothing has been fetched yet, so there is nothing to show.
            if (allFavorites == null)
                return;
            IEnumerable<AnimeList.WatchlistItem> favorites = allFavorites.Where(MatchesSearch);
            // Set flags combine as AND: with both OnAir and NotOnAir set nothing passes, and with
            // None every search match passes.
            if (DisplayType.HasFlag(ModeFlags.ModeFlag.OnAir))
                favorites = favorites.Where(f => f.IsOnAir);
            if (DisplayType.HasFlag(ModeFlags.ModeFlag.NotOnAir))
                favorites = favorites.Where(f => !f.IsOnAir);
            if (DisplayType.HasFlag(ModeFlags.ModeFlag.Finished))
                favorites = favorites.Where(f => f.IsAllWatched);
            if (DisplayType.HasFlag(ModeFlags.ModeFlag.Watching))
                favorites = favorites.Where(f => !f.IsAllWatched && f.FavoriteStatus == 0);
            if (DisplayType.HasFlag(ModeFlags.ModeFlag.Abandoned))
                favorites = favorites.Where(f => f.FavoriteStatus == Zensatec.Entity.Model.FavoriteStatus.abandoned);
            // Copied into a list so the deferred Where chain runs once before sorting.
            SortFavorites(new List<AnimeList.WatchlistItem>(favorites));

        }

        internal static void InitializeModule()
        {
            Account.Startup.Bootstrapper2.Warmup();
        }

        public ICommand SortCommand { get; internal set; }

        public void ClearFavorites()
        {
            // Clears only the shown items; allFavorites is kept, so the next filter brings them
            // back.
            if (FavoriteCollection == null)
                return;
            FavoriteCollection.Clear();
        }

        public void SearchFavorites(string keyword)
        {
            // Null becomes empty, and an empty or blank search matches every item in
            // MatchesSearch.
            searchText = ((keyword ?? string.Empty).Trim());
            ApplyFilter();
        }

        private async void Refresh(object parameter)
        {
            await RefreshFavoritesAsync();
        }

        internal static object GetString(int index)
        {
            return Resources2.StringResources.GetString(index);
        }

        private void Sort(object parameter)
        {
            if (FavoriteCollection == null)
                return;
            // Re-sorts only what is shown, without re-applying search or flags.
            SortFavorites(FavoriteCollection);
        }

        private bool MatchesSearch(AnimeList.WatchlistItem item)
        {
            if (string.IsNullOrWhiteSpace((string)searchText))
                return true;
            // Case-insensitive substring match using the current culture, so "nar" matches
            // "Naruto".
            return item.AnimeTitle.IndexOf((string)searchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
