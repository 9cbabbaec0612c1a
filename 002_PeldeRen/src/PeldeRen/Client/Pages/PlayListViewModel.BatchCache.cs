/*
 * Adds three async playlist routines to the view model: a batch pass that selects each eligible
 * entry, loads its comments and caches it; a handler that removes the selected related entry from
 * the cache and the detail list, then down-votes it; and a playlist clear. The batch pass moves
 * PlayListSelectedIndex, which the related handler reads to find the current file.
 */
using System.Linq;
using System.Threading.Tasks;
using CacheMappingExtensions;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client.Pages
{
    public partial class PlayListViewModel : InjectedNotifyPropertyChanged
    {
        private async Task RunBatchCache()
        {
            IsBatchCaching = true;
            var matchContext = new MatchContext();
            // ToArray takes a snapshot of the eligible items, so the loop works over a fixed set
            // even if the playlist changes.
            var items = PlayList.Where(item => PlayListCallbacks.ShouldBatchCache(item)).ToArray();
            foreach (var currentItem in items)
            {
                int currentIndex = PlayList.IndexOf(currentItem);
                // Only items for which this check returns true are loaded and cached.
                if (await IsItemCachedAsync(currentIndex))
                {
                    currentItem.IsCaching = true;
                    PlayListSelectedIndex = currentIndex;
                    string filePath = currentItem.FilePath;
                    await LoadManager.LoadCommentsAsync(filePath, matchContext, false);
                    await CacheItemAsync(currentIndex);
                    currentItem.IsCaching = false;
                }
            }
            // -1 clears the selection once every snapshot item has been handled.
            PlayListSelectedIndex = -1;
            IsBatchCaching = false;
        }

        public async void RelatedSelectedChanged()
        {
            // A negative index means nothing is selected, so nothing is removed.
            if(this.ThirdPartySelectedIndex>=0)
            {
                var item = this.DetailThirdPartySource[this.ThirdPartySelectedIndex];
                

                await this.RelatedCacheAccessor.RemoveRelated(item.ToRelatedEntity(new FileInformation { FilePath = PlayListManager.PlayList[PlayListSelectedIndex] }));

                DetailThirdPartySource.RemoveAt(ThirdPartySelectedIndex);
                var matchEntity = await MatchCacheAccessor.FindMatchByName(new FileInformation { FilePath = PlayListManager.PlayList[PlayListSelectedIndex] }.ToVideoInformation().FileName);
                var matchResult = matchEntity.ToMatchResult();
                // The down-vote needs an episode id, so it is skipped when no match is cached for
                // the file name.
                if (matchResult != null)
                {
                    await MatchManager.DownVoteRelated(matchResult.EpisodeId, item.Url);
                }
            }
        }

        private async void ClearPlayList2()
        {
            PlayListManager.ClearPlayList();
            await RefreshDetailsAsync();
            PlayListSelectedIndex = -1;
        }
    }
}
