/*
 * Builds the homepage from a HomepageResponse. It hooks keyword searches to a browser event that
 * opens a URL built from the response's search template. It also walks the response's interest
 * list in order, offering each item to eight typed AddInterestView calls.
 */
using Zensatec.Entity.ServiceEntity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using AnnouncementBanners;
using App.TodayEpisodes;
using DailyTipsViews;
using Featured.Banner;
using LastPlayHomepage;
using PopularTorrentsView;
using Resources2;
using Search.Events;
using bfZMFGDyMPFZ5heWWJ;
using sMgHV56tyKoD1URp19M;

namespace HomepageViews
{
    /// <summary>
    /// Interaction logic for HomepageView.xaml
    /// </summary>
    internal partial class HomepageView : UserControl
    {
        public HomepageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The search handler is registered before any interest views are added, and it captures
        /// homepageResponse, so searches use this response's SearchUrl.
        /// </summary>
        public async Task LoadHomepageAsync(HomepageResponse homepageResponse)
        {
            EventHub.RegisterEventHandler<KeywordSearchEvent>(StringResources.GetString(35630), async e =>
            {
                // A blank or null SearchUrl makes the handler do nothing, so no browser event is
                // raised.
                if (!string.IsNullOrWhiteSpace(homepageResponse.SearchUrl))
                {
                    // For example, a template containing "q={keyword}" with the keyword "a b"
                    // becomes "q=a%20b".
                    var url = homepageResponse.SearchUrl.Replace("{keyword}", Uri.EscapeDataString(e.Keyword));
                    if (e.GetValueMap() != null)
                    {
                        foreach (var pair in e.GetValueMap())
                        {
                            // Each pair from the map is folded into the URL in turn; only the
                            // value is escaped, the key is inserted as is.
                            url = string.Format(StringResources.GetString(100800), url, pair.Key, Uri.EscapeDataString(pair.Value));
                        }
                    }
                    System.Console.WriteLine(url);
                    await new ShowBrowserEvent(url).Invoke(null);
                }
            });

            IEnumerable<InterestItem> interests = homepageResponse.InterestList;
            // With no interest list the loop runs zero times and no views are added.
            if (interests == null)
                interests = new InterestItem[0];

            foreach (var item in interests.OrderBy(i => i.Order))
            {
                // Awaiting the delay yields before each item, so three interests take at least 300
                // ms to load.
                await Task.Delay(100);
                // Each item goes to all eight calls, each pairing an interest type with a control
                // type and its own resource string.
                AddInterestView<SearchResourceInterest, SearchControl>(item, StringResources.GetString(75806));
                AddInterestView<LastPlayInterest, RecentPlayListControl>(item, StringResources.GetString(75822));
                AddInterestView<FeaturedInterest, FeaturedBannerControl>(item, StringResources.GetString(75834));
                AddInterestView<PopularTorrentsInterest, PopularTorrentsPanel>(item, StringResources.GetString(75846));
                AddInterestView<AnnouncementInterest, AnnouncementBanner>(item, StringResources.GetString(75858));
                AddInterestView<DailyTipsInterest, DailyTipsControl>(item, StringResources.GetString(75866));
                AddInterestView<BangumiInterest, BangumiInterestHandler>(item, StringResources.GetString(75876));
                AddInterestView<MyEpisodesTodayInterest, TodayEpisodesControl>(item, StringResources.GetString(75892));
            }
        }
    }
}
