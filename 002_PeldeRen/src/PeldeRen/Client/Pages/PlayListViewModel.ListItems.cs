/*
 * Maintains the playlist: each file path is matched by file name against a cache to build a
 * display title, then added unless already listed; other helpers refresh details, select the
 * playing file's row, and confirm before saving.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.Injection.ModernUI;
using CacheMappingExtensions;

namespace PeldeRen.Client.Pages
{

    public partial class PlayListViewModel : InjectedNotifyPropertyChanged
    {
        private async Task AddPlayList(string[] files)
        {
            foreach (var file in files)
            {
                // Stays empty when no usable match exists, and the item is still added with an
                // empty match title.
                var title = string.Empty;
                var videoInfo = EntityMappers.ToMatchResult(await MatchCacheAccessor.FindMatchByName(new FileInformation
                {
                    FilePath = file
                }.ToVideoInformation().FileName));
                if (videoInfo!=null && false == videoInfo.IsEmptyMatch())
                {
                    title = videoInfo.AnimeTitle + BangumiIndexEpisodeConvert.Convert(21612) +
                          videoInfo.EpisodeTitle;
                }
                // Locking makes the duplicate check and the add one step, so overlapping calls of
                // this method cannot list one path twice.
                lock (this)
                {
                    if (!PlayList.Any((item) => item.FilePath.Equals(file)))
                        PlayList.Add(new PlayListItem() { FileName = Path.GetFileName(file), FilePath = file,MatchResult=title });
                }
         
            }
            

        }
        private async Task GetPlayListAsync()
        {
            await RefreshDetailsAsync();
        }

        private async Task GetCurrentPlayingFileAsync()
        {
            // Without a current file path, the selection is left as it is.
            if (Context.CurrentFile?.FilePath != null)
            {
                this.PlayListSelectedIndex = PlayListManager.PlayList.IndexOf(Context.CurrentFile.FilePath);

            }
        }


        private async void DelItemAsync()
        {
            var r = ModernDialog.ShowMessage(string.Format("你确定要删除所选择的{0}个项目？{1}*注意：此次操作无法撤销，不会删除文件只会删除播放列表。", SelectedCount, Environment.NewLine), $"确定要删除吗", MessageBoxButton.YesNo);
            // Only Yes (true) leads to a save; No or closing the dialog does nothing.
            if (r == true)
            {
                await SavePlayListAsync();

            }

        }
    }
}
