/*
 * Fills the welcome page's sections from arrays passed in by the caller: banners, a queue of new
 * series for the header, a per-weekday schedule and a list of seasons. Each method replaces its
 * data, then sets a visibility flag from whether that data has items. The banner method also
 * restarts the shared rotation timer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using System.Collections.ObjectModel;
using System.Linq;

using Zensatec.ClientModel;

using Zensatec.Entity.Model;

using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client.Pages
{
    public partial class WelcomeViewModel: InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// 加载Banner列表
        /// </summary>
        async Task LoadBannerListAsync(BannerPageItem[] banners) {
            BannerPageCollection = new ObservableCollection<BannerPageItem>(banners);
            // Index 0 selects the first banner, and -1 means no selection when the list is empty.
            SelectedBannerIndex = BannerPageCollection.Count > 0 ? 0 : -1;
            IsBannerVisible = BannerPageCollection.Any();
            // The previous timer is disposed first so that a reload never leaves two timers
            // advancing the banners.
            if (bannerTimer != null) {
                bannerTimer.Dispose();
                bannerTimer = null;
            }
            if (BannerPageCollection.Any()) {
                // OnBannerTimerTick first runs after 8000 ms and then every 8000 ms, on a
                // thread-pool thread.
                bannerTimer = new System.Threading.Timer(OnBannerTimerTick, null, 8000, 8000);
            }
        }

        /// <summary>
        /// 加载页面标题新番时间表
        /// </summary>
        /// <returns></returns>
        async Task LoadBangumiQueueAsync(BangumiQueueIntroV2[] bangumiIntros) {
            BangumiQueue = bangumiIntros;
            IsBangumiQueueIntroVisible = BangumiQueue.Any();
        }

        /// <summary>
        /// 加载页面新番时间表
        /// </summary>
        /// <returns></returns>
        async Task LoadBangumiIntroAsync(BangumiIntro[] bangumiIntros) {
            // A null array becomes an empty one, so the Any() call below gets a value to test.
            BangumiOfDays = bangumiIntros ?? new BangumiIntro[0];
            // DayOfWeek casts to 0 for Sunday through 6 for Saturday, so a Wednesday selects day
            // 3.
            SelectedBangumiDay = (int)DateTime.Now.DayOfWeek;
            IsBangumiVisible = BangumiOfDays.Any();
            IsSearchBoxVisible = UserManager.Status.LoginStatus == LoginStatus.LoggedOut;
        }

        /// <summary>
        /// 载入番剧季度表
        /// </summary>
        /// <returns></returns>
        async Task LoadBangumiSeasonsAsync(BangumiSeason[] bangumiSeasons) {
            // The collection always starts with initialSeason, followed by the supplied seasons in
            // their given order.
            BangumiSeasonCollection = new ObservableCollection<BangumiSeason>() { initialSeason };
            foreach (var season in bangumiSeasons) {
                BangumiSeasonCollection.Add(season);
            }
            selectedBangumiSeason = initialSeason;
            SelectedBangumiSeason= initialSeason;
        }
    }
}
