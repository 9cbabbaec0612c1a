/*
 * Keeps the signed-in user's play history for a chosen look-back period in months and exposes
 * commands to reload it, change the period and add or remove favorites. The constructor wires the
 * commands, reloads whenever login status changes, and starts a first load with the default
 * period. FetchPlayHistoryAsync asks UserManager for history between now minus the period and now,
 * turns each anime into a BangumiItem, sorts them newest first and replaces PlayHistories.
 * IsPlayHistoryRefreshing is both the busy flag the view sees and the guard that drops a fetch
 * while another fetch or a favorite call is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;
using Zensatec.Entity.Model;
using log4net;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using FirstFloor.ModernUI.Windows.Controls;
using Zensatec.ClientModel;
using Torlatro.Log;
using Episodes;
using BangumiModels;

namespace AnimeViewModels2
{
    class PlayHistoryViewModel : InjectedNotifyPropertyChanged
    {
        [Inject]
        public IUserManager UserManager { get; set; }

        /// <summary>
        /// Look-back window in months, used by FetchPlayHistoryAsync to compute the start time.
        /// </summary>
        private int period = 3;

        public PlayHistoryViewModel()
        {
            this.RefreshPlayHistoryCommand =
                new RelayCommand(this.ExecuteRefreshPlayHistoryCommand);
            this.SetChangePeriodCommand(
                new RelayCommand(this.ExecuteChangePeriodCommand));
            this.AddFavoriteCommand =
                new RelayCommand(this.ExecuteAddFavoriteCommand);
            this.SetRemoveFavoriteCommand(
                new RelayCommand(this.ExecuteUnfavoriteCommand));

            // The constructor reads UserManager here, so the injected property must already be set
            // when the constructor body runs. The boxed int works because the handler parses
            // obj.ToString(). After a logout the fetch only clears the list.
            this.UserManager.Status.LoginStatusChanged += (a, b) => ExecuteChangePeriodCommand(period);
            // Async void and not awaited, so the constructor returns before any history arrives.
            this.ExecuteChangePeriodCommand(period);
        }

        #region Properties
        private bool isPlayHistoryRefreshing = false;
        public bool IsPlayHistoryRefreshing
        {
            get { return isPlayHistoryRefreshing; }
            set
            {
                isPlayHistoryRefreshing = value;
                this.OnPropertyChanged("IsPlayHistoryRefreshing");
            }
        }

        /// <summary>
        /// Overwritten at once by the constructor's call with period 3.
        /// </summary>
        private object periodText = "最近1个月";
        public string PeriodText
        {
            get { return (string)periodText; }
            set
            {
                periodText = value;
                this.OnPropertyChanged("PeriodText");
            }
        }

        private ObservableCollection<BangumiItem> playHistories = new ObservableCollection<BangumiItem>();
        public ObservableCollection<BangumiItem> PlayHistories
        {
            get { return playHistories; }
            set
            {
                playHistories = value;
                this.OnPropertyChanged("PlayHistories");
            }
        }

        private ICommand refreshPlayHistoryCommand;
        public ICommand RefreshPlayHistoryCommand
        {
            get { return refreshPlayHistoryCommand; }
            set { refreshPlayHistoryCommand = value; }
        }

        private ICommand changePeriodCommand;
        public ICommand GetChangePeriodCommand()
        {
            return changePeriodCommand;
        }

        public void SetChangePeriodCommand(ICommand value)
        {
            changePeriodCommand = value;
        }

        private ICommand addFavoriteCommand;
        public ICommand AddFavoriteCommand
        {
            get { return addFavoriteCommand; }
            set { addFavoriteCommand = value; }
        }

        private ICommand removeFavoriteCommand;
        public ICommand GetRemoveFavoriteCommand()
        {
            return removeFavoriteCommand;
        }

        public void SetRemoveFavoriteCommand(ICommand value)
        {
            removeFavoriteCommand = value;
        }
        #endregion

        #region Method
        private async void ExecuteRefreshPlayHistoryCommand(object obj)
        {
            await FetchPlayHistoryAsync();
        }

        private async void ExecuteChangePeriodCommand(object obj)
        {
            // The parameter may be an int or a numeric string such as "6"; both parse to 6, and
            // non-numeric input throws FormatException.
            period = Int32.Parse(obj.ToString());
            switch (period)
            {
                case 1:
                    PeriodText = "最近1个月";
                    break;
                case 3:
                    PeriodText = "最近3个月";
                    break;
                case 6:
                    PeriodText = "最近6个月";
                    break;
                case 12:
                    PeriodText = "最近1年";
                    break;
                default:
                    // Builds the label from the number, so for example 24 gives a label containing
                    // 24 in the months form.
                    PeriodText = "最近" + period.ToString() + "个月";
                    break;
            }
            await FetchPlayHistoryAsync();
        }

        private async void ExecuteAddFavoriteCommand(object arg)
        {
            int Id = Int32.Parse(arg.ToString());
            try
            {
                IsPlayHistoryRefreshing = true;
                // The matching local item is only flipped when the server call reports success, so
                // the list never shows a favorite that was not stored.
                if (await UserManager.AddFavorite(Id))
                {
                    var anime = PlayHistories.FirstOrDefault(ph => ph.AnimeId == Id);
                    if (anime != null)
                        anime.IsFavorite = true;
                }
            }
            finally
            {
                IsPlayHistoryRefreshing = false;
            }
        }

        private async void ExecuteUnfavoriteCommand(object arg)
        {
            int id = Int32.Parse(arg.ToString());
            try
            {
                // Asks for confirmation first; choosing anything but Yes leaves the favorite
                // untouched, and the finally block still resets the busy flag.
                var @event = new MessageBoxEvent("确认", "您确认取消收藏该剧集吗？", System.Windows.MessageBoxButton.YesNo);
                await @event.Invoke();

                if (@event.MessageBoxResult == System.Windows.MessageBoxResult.Yes)
                {
                    IsPlayHistoryRefreshing = true;
                    Logger.Info("删除收藏：" + id.ToString());
                    if (await UserManager.DeleteFavorite(id))
                    {
                        var anime = PlayHistories.FirstOrDefault(ph => ph.AnimeId == id);
                        if (anime != null)
                            anime.IsFavorite = false;
                    }
                }
            }
            finally
            {
                IsPlayHistoryRefreshing = false;
            }
        }

        public async Task FetchPlayHistoryAsync()
        {
            // When logged out, the list is emptied in place and the busy flag is left as it is.
            if (this.UserManager.Status.LoginStatus != LoginStatus.LoggedIn)
            {
                this.PlayHistories?.Clear();
                return;
            }

            // An overlapping call is dropped, not queued, so a period change made during a fetch
            // does not trigger a second load.
            if (this.IsPlayHistoryRefreshing)
                return;

            this.IsPlayHistoryRefreshing = true;
            var currentTime = DateTime.Now;
            // AddMonths clamps the day, so three months before May 31 is the last day of February.
            var startTime = currentTime.AddMonths(0 - period);
            try
            {
                var playHistory = await UserManager.RefreshPlayHistory(startTime, currentTime);
                // Login is checked again after the await so a logout during the request does not
                // refill the list.
                if (UserManager.Status.LoginStatus == LoginStatus.LoggedIn)
                {
                    // Assigning a new collection raises PropertyChanged for PlayHistories instead
                    // of firing one change event per item.
                    PlayHistories = new ObservableCollection<BangumiItem>(OrderPlayHistoryAnime(playHistory));
                }
            }
            catch (Exception e)
            {
                // On failure the previous list stays shown and the busy flag is still cleared
                // below, because this catch takes every exception.
                Logger.Warning(e, "获取用户播放记录时遇到了一些问题");
            }
            this.IsPlayHistoryRefreshing = false;
        }

        List<BangumiItem> OrderPlayHistoryAnime(IEnumerable<UserPlayHistoryAnime> animes)
        {
            // Each entry is marked as a favorite and gets its latest watch time and its episodes
            // sorted by id.
            return animes.Select(a =>
            {
                var ph = new BangumiItem();
                ph.AnimeId = a.animeId;
                ph.AnimeTitle = a.animeTitle;
                ph.IsFavorite = true;
                ph.ImageUri = GetImageUri(a.imageUrl);
                ph.LastTime = GetMaxTime(a.episodes);
                ph.Episodes = GetOrderedEpisode(a.episodes);
                return ph;
            })
            .OrderByDescending(ph => ph.LastTime).ToList();
        }

        Uri GetImageUri(string url)
        {
            // Empty or whitespace URLs fall back to a bundled relative image; any other value must
            // be an absolute URI or the Uri constructor throws.
            return string.IsNullOrWhiteSpace(url) ? new Uri("/Resources/Question.png", UriKind.RelativeOrAbsolute) : new Uri(url);
        }

        EpisodeItem[] GetOrderedEpisode(Zensatec.Entity.Model.BangumiEpisode[] eps)
        {
            return eps.Select(e => new EpisodeItem(e)).OrderBy(i => i.episodeId).ToArray();
        }

        DateTime? GetMaxTime(Zensatec.Entity.Model.BangumiEpisode[] eps)
        {
            // Max over the episodes' lastWatched values gives the most recent watch time, which
            // drives the sort in OrderPlayHistoryAnime.
            return eps.Select(ep => ep.lastWatched).Max();
        }

        /// <summary>
        /// Empties the current collection in place, so bound views update without a PropertyChanged
        /// for PlayHistories.
        /// </summary>
        public void ClearPlayHistories()
        {
            this.PlayHistories?.Clear();
        }
        #endregion
    }
}
