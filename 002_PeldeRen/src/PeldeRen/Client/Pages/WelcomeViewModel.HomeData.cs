/*
 * Loads home-page data for the welcome view model: banners, show introductions, the show queue,
 * popular torrents, recent plays and seasons. Each loader either calls a generated API client or
 * takes an array passed in, then adjusts the items and assigns them to a view-model property.
 * Whole collections are replaced rather than edited in place. Banner link and poster addresses
 * pass through HookProcUrlAction before the banners are published. Refreshing the queue can also
 * queue offline downloads when auto-download is enabled in the global download config.
 */
namespace PeldeRen.Client.Pages
{
    using FirstFloor.ModernUI.Presentation;
    using IO.Swagger.Api;
    using IO.Swagger.Client;
    using Zensatec.Entity.Model;
    using Torlatro.EventService;
    using Torlatro.EventService.Event;
    using Torlatro.Injection;
    using Torlatro.Injection.ModernUI;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Zensatec.ClientModel;
    using Zensatec.Configuration;
    using Zensatec.Configuration.Model;
    using Zensatec.Download;
    using Zensatec.Utilities;
    using PeldeRen.Client.Pages.Homepage;
    using PeldeRen.Client.Pages.Modules;
    using Zensatec.Provider;
    using Newtonsoft.Json;
    using Action = System.Action;

    public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
    {
        private async Task LoadHomeDataAsync()
        {
            this.GetBannerData();
            this.GetBangumiIntroData();
        }

        private async Task ReloadBannersAsync()
        {
            Logger.Trace("Try getting banner info");
            var resultBanner = await (new BannerApi()).BannerGetAsync();
            Logger.Trace("Getting banner info done");
            // A null response leaves the current banners in place.
            if (resultBanner != null)
            {
                await this.UpdateBannersAsync(resultBanner);
            }
        }

        private async Task UpdateBannersAsync(BannerPageItem[] banners)
        {
            // Flattens every page's item list so that each banner item's addresses are rewritten
            // on the same objects that banners holds, before the pages are published.
            foreach( var v in banners.SelectMany( x => x.BannerItemList ))
            {
                v.LinkAddress = this.HookProcUrlAction(v.LinkAddress);
                v.PosterAddress = this.HookProcUrlAction(v.PosterAddress);
            }

            this.BannerPageCollection = new ObservableCollection<BannerPageItem>(banners);
            // Called after the collection is replaced, so the selected index is checked against
            // the new page set.
            this.MakeSureSelectedBannerIndexIsntExceeded();
        }

        private async Task UpdateBangumiIntrosAsync(BangumiIntro[] bangumiIntros)
        {
            foreach (BangumiIntro v in bangumiIntros)
            {
                // Every intro is passed through ByWallowProvider.SetAnimeInfo before the array is
                // assigned, so the property only ever holds processed intros.
                ByWallowProvider.SetAnimeInfo(v);
            }

            this.BangumiIntros = bangumiIntros;
        }

        public async Task RefreshBangumiQueue()
        {
            var result = await (new HomePageApi()).BangumiQueueIntroV2GetAsync();
            if (result != null)
            {
                // Download queuing runs on a separate task and is awaited, so BangumiQueues is set
                // only after every file of every entry has been handed to the download manager.
                await Task.Factory.StartNew(() =>
                {

                    foreach (var v in result )
                    {
                        if ( GlobalConfig.Download.Config.IsAutoDownloadActived )
                        {
                            foreach ( var file in v.Files )
                            {
                                // Colons and slashes in the title become hyphens, so 'A: B/C' is
                                // queued as 'A- B-C'; the entry id is passed as text along with
                                // each file's name and magnet link.
                                ZensatecDownloadManager.Current.AddOfflineDownload(v.AnimeTile.Replace(":", "-").Replace("/","-"), v.Id.ToString(), file.FileName, file.Attachment.MagnetLink);
                            }
                        }
                    }
            
                });

                this.BangumiQueues = result;
            }
        }

        private async Task UpdateBangumiQueueAsync(BangumiQueueIntroV2[] bangumiIntros)
        {
            this.BangumiQueues = bangumiIntros;
        }


        private async Task LoadPopularTorrentsAsync(PopularTorrentItem[] items)
        {
            try
            {
                Logger.Trace("GetTopTorrent data from API");
                var result = await (new HomePageApi()).TopTorrentGetAsync();
                Logger.Trace("GetTopTorrent data from API done");
                // The null-conditional check makes a null or empty Resource compare false, which
                // keeps the previous items.
                if (result.Resource?.Length > 0)
                {
                    this.PopularTorrentItems = result.Resource;
                }
            }
            catch(Exception e)
            {
                // Failures are logged and not rethrown, so PopularTorrentItems keeps its old
                // value.
                Logger.Error("Getting PopularTorrent failed.",e);
            }
        }

        public async Task RemoveRecentPlay(RecentPlayViewObject viewObject)
        {
            var result = await (new HomePageApi()).RecentPlayRemovePostAsync(viewObject.Data.Id);
            // A false result from the server leaves RecentPlay untouched.
            if (result)
            {
                // Rebuilds the collection without every entry whose id matches the removed one,
                // instead of removing a single item in place.
                this.RecentPlay = new ObservableCollection<RecentPlayViewObject>(from x in this.RecentPlay where x.Data.Id != viewObject.Data.Id select x);
            }
        }

        private async Task UpdateBangumiSeasonsAsync(BangumiSeason[] bangumiSeasons)
        {
            this.BangumiSeasons = bangumiSeasons;
        }


    }
}
