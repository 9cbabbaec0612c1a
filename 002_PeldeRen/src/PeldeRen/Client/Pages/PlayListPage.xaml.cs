/*
 * Keeps the view model's playlist and its detail panel in step with the playlist manager's file
 * list. A detail refresh first checks that the selected item's file still exists on disk, dropping
 * the entry from both lists if not. It then fills in the name, path, size, match text and related
 * items for that entry. Both lists are read and trimmed at the same index, so the code relies on
 * them staying aligned.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using Zensatec.Provider;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Newtonsoft.Json;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using CacheMappingExtensions;

namespace PeldeRen.Client.Pages
{
    public partial class PlayListViewModel : InjectedNotifyPropertyChanged
    {
        private async Task<bool> IsItemCachedAsync(int index)
        {
            if (File.Exists(PlayList[index].FilePath))
            {
                return true;
            }
            // A missing file is removed from the manager first and then from the view list, using
            // the same index for both.
            await PlayListManager.RemoveFile(PlayListManager.PlayList[index]);
            PlayList.RemoveAt(index);
            return false;
        }

        public async Task RefreshMatchResult(int playListIndex)
        {
            string file = null;
            if (!await IsItemCachedAsync(playListIndex))
            {
                return;
            }
            if (playListIndex > PlayList.Count - 1 || playListIndex > PlayListManager.PlayList.Count - 1)
            {
                return;
            }
            file = PlayListManager.PlayList[playListIndex];
            DetailFileName = System.IO.Path.GetFileName(file); ;
            DetailFilePath = file;
            // Shows the size in megabytes with two decimals; for example, 5,242,880 bytes gives
            // 5.00MB.
            DetailFileSize = (new FileInfo(file).Length / (1024.0 * 1024)).ToString("0.00MB");
            var matchResult = (await MatchCacheAccessor.FindMatchByName((new FileInformation() { FilePath = file }).ToVideoInformation().FileName)).ToMatchResult();
            // A null or empty match shows a fixed no-match message in the details but leaves the
            // item's own match text blank.
            if (matchResult != null && !matchResult.IsEmptyMatch())
            {
                DetailMatchResult = matchResult.AnimeTitle + "   " + matchResult.EpisodeTitle;
                PlayList[playListIndex].MatchResult = DetailMatchResult;
            }
            else
            {
                DetailMatchResult = "无匹配结果";
                PlayList[playListIndex].MatchResult = "";
            }
            var relatedResult = await EntityMappers.FindRelatedItemsAsync(RelatedCacheAccessor, new FileInformation()
            {
                FilePath = file
            });
            DetailThirdPartySource = new ObservableCollection<RelatedItem>(relatedResult);
        }

        public async Task RefreshPlayList()
        {
            PlayList = new ObservableCollection<PlayListItem>();
            // Duplicate paths are dropped before the files are added to the fresh list.
            var file = PlayListManager.PlayList.Distinct().ToArray();
            await AddFilesAsync(file);
        }
    }
}
