/*
 * Holds the bindable state of the welcome and home page: each flag, collection and selection lives
 * in a backing field, and most setters raise PropertyChanged under the property's own name so
 * bound views update. Some setters also start work: choosing a day rebuilds the displayed bangumi
 * list from BangumiOfDays, choosing a new season reloads the list, and choosing a banner index
 * updates the background image URL. The last part holds private helpers used as command and filter
 * targets: navigating to pages whose keys come from string resources, checking dropped file paths
 * and opening an anime's details page with a result callback.
 */
using AnimeList;
using Zensatec.Entity.Model;
using PeldeRen.Client.Pages.Homepage;
using Torlatro.DownloadCenter;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Resources2;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PeldeRen.Client.Pages
{
    public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
    {
        #region Homepage
        #region Comment

        /// <summary>
        /// The names passed to OnPropertyChanged must match the property names exactly, or bindings
        /// keep showing stale values.
        /// </summary>
        public bool HasOfflineComment
        {
            get
            {
                return this.hasOfflineComment;
            }

            set
            {
                this.hasOfflineComment = value;
                this.OnPropertyChanged("HasOfflineComment");
            }
        }

        public bool IsSendingComment
        {
            get
            {
                return this.isSendingComment;
            }

            set
            {
                this.isSendingComment = value;
                this.OnPropertyChanged("IsSendingComment");
            }
        }
        #endregion

        #region Login

        /// <summary>
        /// The three login flags are set on their own; no setter changes the others, so the caller
        /// has to keep them consistent.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return this.isLoggedIn;
            }

            set
            {
                this.isLoggedIn = value;
                this.OnPropertyChanged("IsLoggedIn");
            }
        }

        public bool IsLoggingIn
        {
            get
            {
                return this.isLoggingIn;
            }

            set
            {
                this.isLoggingIn = value;
                this.OnPropertyChanged("IsLoggingIn");
            }
        }

        public bool IsLoggedOut
        {
            get
            {
                return this.isLoggedOut;
            }

            set
            {
                this.isLoggedOut = value;
                this.OnPropertyChanged("IsLoggedOut");
            }
        }
        #endregion
        #region Refresh

        /// <summary>
        /// Unlike its neighbours, this setter raises no change notification, so bindings never see
        /// new values; it is only meant to be read from code.
        /// </summary>
        public bool DisableHomepageRefreshing
        {
            get
            {
                return this.disableHomepageRefreshing;
            }

            set
            {
                this.disableHomepageRefreshing = value;
            }
        }
        #endregion
        #region Bangumi

        /// <summary>
        /// The setter always notifies and rebuilds the list, even when the same day is set again.
        /// Values 0 to 6 filter by air day, 7 shows favourites, 8 shows search results, and any
        /// other value leaves the current list as it is.
        /// </summary>
        public int SelectedBangumiDay
        {
            get
            {
                return this.selectedBangumiDay;
            }

            set
            {
                this.selectedBangumiDay = value;
                this.OnPropertyChanged("SelectedBangumiDay");
                this.RefreshBangumiOfCurrent(true);
            }
        }

        /// <summary>
        /// Setting this neither notifies nor refreshes, so after changing the text while day 8 is
        /// selected, RefreshBangumiOfCurrent must be called for the results to change.
        /// </summary>
        public string SearchText
        {
            get
            {
                return this.searchText;
            }

            set
            {
                this.searchText = value;
            }
        }


        /// <summary>
        /// Every branch that builds a list reads BangumiOfDays, so it must be set before a day is
        /// selected.
        /// </summary>
        public void RefreshBangumiOfCurrent(bool sort = true)
        {
            // With sort false the current items are copied unchanged into a new collection;
            // swapping the instance raises PropertyChanged and makes bound views rebind.
            if (!sort)
            {
                this.BangumiDetailsCollection = new ObservableCollection<BangumiIntro>(this.BangumiDetailsCollection);
                return;
            }
            // Days 0 to 6 keep the entries whose airDay equals the selected day, ordered first by
            // GetFavoriteSortKey and then by GetTitle; for example, day 3 shows only entries with
            // airDay 3.
            if (this.SelectedBangumiDay >= 0 && this.SelectedBangumiDay <= 6)
            {
                IEnumerable<BangumiIntro> r = this.BangumiOfDays.Where(this.MatchesSelectedDay);
                this.BangumiDetailsCollection = new ObservableCollection<BangumiIntro>(
                    r.OrderBy<BangumiIntro, int>(GetFavoriteSortKey)
                     .ThenBy<BangumiIntro, string>(GetTitle));
                return;
            }
            // The favourites view keeps the order of BangumiOfDays and is not sorted.
            if (this.SelectedBangumiDay == 7)
            {
                IEnumerable<BangumiIntro> r = this.BangumiOfDays.Where(IsFavorited);
                this.BangumiDetailsCollection = new ObservableCollection<BangumiIntro>(r);
                return;
            }
            if (this.SelectedBangumiDay == 8)
            {
                // A blank or whitespace query empties the current collection in place instead of
                // replacing it, so no PropertyChanged is raised for BangumiDetailsCollection, only
                // a collection-change event.
                if (string.IsNullOrWhiteSpace(this.SearchText))
                {
                    this.BangumiDetailsCollection.Clear();
                }
                else
                {
                    IEnumerable<BangumiIntro> r = this.BangumiOfDays.Where(this.MatchesSearchText);
                    this.BangumiDetailsCollection = new ObservableCollection<BangumiIntro>(r);
                }
            }
        }

        /// <summary>
        /// The season is always stored and announced, but RefreshBangumiList runs only when the
        /// value differs by !=; setting the same season twice reloads once.
        /// </summary>
        public BangumiSeason SelectedBangumiSeason
        {
            get
            {
                return this.selectedBangumiSeason;
            }

            set
            {
                // The comparison has to happen before the field is overwritten, or it would always
                // see the new value.
                bool seasonChanged = this.selectedBangumiSeason != value;
                this.selectedBangumiSeason = value;
                this.OnPropertyChanged("SelectedBangumiSeason");
                if (seasonChanged)
                {
                    this.RefreshBangumiList();
                }
            }
        }

        /// <summary>
        /// 获取或设置番剧季度的列表。
        /// </summary>
        public ObservableCollection<BangumiSeason> BangumiSeasonCollection
        {
            get
            {
                return this.bangumiSeasonCollection;
            }

            set
            {
                this.bangumiSeasonCollection = value;
                this.OnPropertyChanged("BangumiSeasonCollection");
            }
        }

        /// <summary>
        /// 获取或设置首页页面的 <see cref="BangumiIntro"/> 集合。
        /// </summary>
        public ObservableCollection<BangumiIntro> BangumiDetailsCollection
        {
            get
            {
                return this.bangumiDetailsCollection;
            }

            set
            {
                this.bangumiDetailsCollection = value;
                this.OnPropertyChanged("BangumiDetailsCollection");
            }
        }

        /// <summary>
        /// No notification is raised here; new data reaches the view only when
        /// RefreshBangumiOfCurrent rebuilds BangumiDetailsCollection.
        /// </summary>
        public BangumiIntro[] BangumiOfDays
        {
            get
            {
                return this.bangumiOfDays;
            }

            set
            {
                this.bangumiOfDays = value;
            }
        }

        #endregion

        #region BangumiQueue

        public bool IsBangumiQueueIntroVisible
        {
            get
            {
                return this.isBangumiQueueIntroVisible;
            }

            set
            {
                this.isBangumiQueueIntroVisible = value;
                this.OnPropertyChanged("IsBangumiQueueIntroVisible");
            }
        }

        public BangumiQueueIntroV2[] BangumiQueue
        {
            get
            {
                return this.bangumiQueue;
            }

            set
            {
                this.bangumiQueue = value;
                this.OnPropertyChanged("BangumiQueue");
            }
        }
        #endregion

        #region 最近播放

        public ObservableCollection<RecentPlayViewObject> RecentPlayCollection
        {
            get
            {
                return this.recentPlayCollection;
            }

            set
            {
                this.recentPlayCollection = value;
                this.OnPropertyChanged("RecentPlayCollection");
            }
        }

        #endregion

        #region BangumiPop

        /// <summary>
        /// 获取或设置首页页面的推广番剧的数据模型。
        /// </summary>
        public ObservableCollection<PopularTorrentViewObject> PopularTorrentCollection
        {
            get
            {
                return this.popularTorrentCollection;
            }

            set
            {
                this.popularTorrentCollection = value;
                this.OnPropertyChanged("PopularTorrentCollection");
            }
        }

        #endregion

        #region Banner

        public ObservableCollection<BannerPageItem> BannerPageCollection
        {
            get
            {
                return this.bannerPageCollection;
            }

            set
            {
                this.bannerPageCollection = value;
                this.OnPropertyChanged("BannerPageCollection");
            }
        }

        /// <summary>
        /// A negative index clears the background URL, for example -1 gives null. Any other value
        /// must be a valid index into BannerPageCollection, whose item's imageUrl becomes the
        /// background.
        /// </summary>
        public int SelectedBannerIndex
        {
            get
            {
                return this.selectedBannerIndex;
            }

            set
            {
                this.selectedBannerIndex = value;
                this.OnPropertyChanged("SelectedBannerIndex");
                // The index notification is raised before the URL changes, so a handler reacting
                // to SelectedBannerIndex still reads the previous background URL.
                this.BannerBackgroundImageUrl = selectedBannerIndex < 0 ? null : this.BannerPageCollection[this.selectedBannerIndex].imageUrl;
            }
        }

        public string BannerBackgroundImageUrl
        {
            get
            {
                return this.bannerBackgroundImageUrl;
            }

            set
            {
                this.bannerBackgroundImageUrl = value;
                this.OnPropertyChanged("BannerBackgroundImageUrl");
            }
        }

        #endregion

        #region VisibilityControl

        /// <summary>
        /// These visibility and loading flags are plain notifying toggles; nothing in this class
        /// links them to each other.
        /// </summary>
        public bool IsBannerVisible
        {
            get
            {
                return this.isBannerVisible;
            }

            set
            {
                this.isBannerVisible = value;
                this.OnPropertyChanged("IsBannerVisible");
            }
        }

        public bool IsBangumiVisible
        {
            get
            {
                return this.isBangumiVisible;
            }

            set
            {
                this.isBangumiVisible = value;
                this.OnPropertyChanged("IsBangumiVisible");
            }
        }

        public bool IsSearchBoxVisible
        {
            get
            {
                return this.isSearchBoxVisible;
            }

            set
            {
                this.isSearchBoxVisible = value;
                this.OnPropertyChanged("IsSearchBoxVisible");
            }
        }

        public bool IsLastPlayVisible
        {
            get
            {
                return this.isLastPlayVisible;
            }

            set
            {
                this.isLastPlayVisible = value;
                this.OnPropertyChanged("IsLastPlayVisible");
            }
        }

        public bool IsPopularTorrentsVisible
        {
            get
            {
                return this.isPopularTorrentsVisible;
            }

            set
            {
                this.isPopularTorrentsVisible = value;
                this.OnPropertyChanged("IsPopularTorrentsVisible");
            }
        }

        public bool IsLoadingBangumiList
        {
            get
            {
                return this.isLoadingBangumiList;
            }

            set
            {
                this.isLoadingBangumiList = value;
                this.OnPropertyChanged("IsLoadingBangumiList");
            }
        }
        #endregion
        #endregion

        #region 搜索&播放器

        public string InputUrl
        {
            get { return this.inputUrl; }
            set
            {
                this.inputUrl = value;
                this.OnPropertyChanged("InputUrl");
            }
        }
        #endregion

        #region TabHeaderControl
        /// <summary>
        /// Each navigation target is a key looked up in StringResources by number; the object
        /// argument lets the methods serve as command handlers and is ignored.
        /// </summary>
        private void NavigateToSearch(object o)
        {
            this.FrameHelperManager.Navigate(StringResources.GetString(12472));
        }

        private void NavigateToHistory(object o)
        {
            this.FrameHelperManager.Navigate(StringResources.GetString(25334));
        }

        private void NavigateToDownloadCenter(object o)
        {
            this.FrameHelperManager.Navigate(StringResources.GetString(25378));
        }
        #endregion

        /// <summary>
        /// Resolves the download center view model from the injection context on every call instead
        /// of keeping a field.
        /// </summary>
        private DownloadCenterViewModel GetDownloadCenterViewModel()
        {
            return this.GetInjectionContext().GetObject<DownloadCenterViewModel>();
        }

        /// <summary>
        /// Surrounding double quotes are stripped before the check, as in paths copied or dropped
        /// with quotes; "\"a.mp4\"" is checked as a.mp4.
        /// </summary>
        private bool IsMediaPath(string path)
        {
            return this.FrameHelperManager.IsMediaFileSupported(path.Trim('"'));
        }

        private bool IsCommentPath(string path)
        {
            return this.FrameHelperManager.IsCommentFileSupported(path.Trim('"'));
        }

        /// <summary>
        /// Compares with the current SelectedBangumiDay at each call, so the Where that uses it
        /// must be enumerated while that day is still selected; the ObservableCollection
        /// constructor does so right away.
        /// </summary>
        private bool MatchesSelectedDay(BangumiIntro a)
        {
            return a.airDay == SelectedBangumiDay;
        }

        /// <summary>
        /// Packs the anime's id, title, image, on-air flag and search keyword into a WatchlistItem
        /// and passes it to the details page.
        /// </summary>
        private void OpenAnimeDetails(int guid, string animeName, string animeImage, bool animeOnAir, string animeSearchKeyword, Action<bool> callback)
        {
            WatchlistItem searchResultAnimeTitle = new WatchlistItem
            {
                AnimeId = guid,
                AnimeTitle = animeName,
                ImageUrl = animeImage,
                IsOnAir = animeOnAir,
                SearchKeyword = animeSearchKeyword
            };
            // The page's result reaches callback only when it is a bool; results of any other
            // type, or null, are dropped and callback is not called.
            this.FrameHelperManager.Navigate(StringResources.GetString(24360), searchResultAnimeTitle, x =>
            {
                if (x is bool result)
                {
                    callback.Invoke(result);
                }
            });
        }
    }
}
