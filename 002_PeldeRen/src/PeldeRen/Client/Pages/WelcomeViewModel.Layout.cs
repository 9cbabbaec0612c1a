/*
 * Builds the welcome page layout. It hides the home sections, then fetches homepage data in the
 * background while a homepage refresh runs, and waits until refreshing is no longer disabled.
 * After that it fills each section from the fetched data and registers the search event handlers.
 * A separate public method reloads the bangumi queue and shows that section only when the queue
 * has entries.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zensatec.Entity.Model;
using PeldeRen.Client.Pages.Search;
using Torlatro.EventService;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Search.Events;

namespace PeldeRen.Client.Pages
{
    public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
    {
        private async Task InitLayout()
        {
            #region default values
            // All sections start hidden, so nothing shows before its data has loaded.
            IsBannerVisible = false;
            IsBangumiQueueIntroVisible = false;
            IsBangumiVisible = false;
            IsLastPlayVisible = false;
            IsPopularTorrentsVisible = false;
            #endregion

            // This starts as an empty instance, so if the fetch fails the model is still non-null
            // and falls through to the empty-array defaults below.
            HomepageResponseV2 model = new HomepageResponseV2();

            // The fetch is started before the refresh so the two run at the same time; any
            // exception from it surfaces only when it is awaited.
            Task<HomepageResponseV2> homepageTask = Task.Run(() => FetchHomepage());

            #region init & refresh
            try
            {
                await RefreshHomepageAsync();
            }
            catch (Exception e)
            {
                Logger.Info("[unreadable message 1]");
                Logger.Warning(e);
            }

            try
            {
                model = await homepageTask;
            }
            catch (Exception e)
            {
                Logger.Info("[unreadable message 2]");
                Logger.Warning(e);
            }

            // This polls every 250 ms and only loads the sections once the flag clears, so it
            // waits without end while the flag stays set.
            while (DisableHomepageRefreshing)
            {
                await Task.Delay(250);
            }

            try
            {
                // One try covers all six updates, so an exception in one skips every later
                // section; each gets an empty array when the model or its field is null.
                await LoadBannerListAsync(model?.banners ?? new BannerPageItem[0]);
                await LoadBangumiQueueAsync(model?.bangumiQueueIntroList ?? new BangumiQueueIntroV2[0]);
                await LoadBangumiSeasonsAsync(model?.bangumiSeasons ?? new BangumiSeason[0]);
                await LoadBangumiIntroAsync(model?.shinBangumiList ?? new BangumiIntro[0]);
                await RefreshPopularTorrentList();
                await RefreshRecentPlayList();
            }
            catch (Exception e)
            {
                Logger.Warning(e);
            }
            #endregion
            #region registered events
            EventHub.RegisterEventHandler<KeywordSearchEvent>("SearchEvent", ShowBrowserAsync);
            EventHub.RegisterEventHandler<SearchResourceEvent>("SearchResourcePage", NavigateToSourceSeries);
            #endregion
        }

        public async Task RefreshBangumiQueueAsync()
        {
            try
            {
                var queue = await UserManager.GetBangumiQueueIntro();
                BangumiQueue = queue?.bangumiList ?? new BangumiQueueIntroV2[0];

                // A null queue or an empty list gives false; on an exception, the previous queue
                // and visibility are left as they were.
                IsBangumiQueueIntroVisible = queue?.bangumiList?.Any() ?? false;
            }
            catch (Exception e)
            {
                Logger.Warning(e);
            }
        }
    }
}
