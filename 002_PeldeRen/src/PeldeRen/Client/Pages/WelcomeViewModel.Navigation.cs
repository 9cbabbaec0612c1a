/*
 * Lets the welcome page pick local video files, open anime details, fetch the homepage and jump to
 * the search resource page. OpenFile checks for network big-screen playback and asks the user
 * first, then shows a multi-select file dialog, loads one file and rebuilds the playlist from
 * every selected file. The other methods hand their event data on to frame navigation, the user
 * manager or the details view.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Entity.Model;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Microsoft.Win32;

namespace PeldeRen.Client.Pages
{
    public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        ///     打开本地视频
        /// </summary>
        [Injection("PlayerPage")]
        public async void OpenFile()
        {
            if (CurrentContext.GetLoadType() == Zensatec.ClientModel.LoadType.Network &&
                CurrentContext.CurrentUri.IsBigScreenUri())
            {
                var messageBoxEvent = new MessageBoxEvent("请退出大屏播放模式后再重新载入视频。", "无法选择本地视频", MessageBoxButton.YesNo);
                await Torlatro.EventService.EventBaseExtension.Invoke(messageBoxEvent);
                // Only an explicit No stops here; Yes goes on to the file dialog.
                if (messageBoxEvent.MessageBoxResult == MessageBoxResult.No)
                    return;
            }

            var ofd = new OpenFileDialog {Filter = NetworkQueries.AddressLookup.GetFileDialogFilter()};
            ofd.Multiselect = true;
            // ShowDialog returns a nullable bool, so cancel or close loads nothing.
            if (ofd.ShowDialog() == true)
            {
                // With several files selected, FileName is the first one; it starts loading before
                // the playlist is replaced with all FileNames.
                await FrameHelperManager.LoadFile(ofd.FileName);
                await PlayListManager.ResetPlayList(ofd.FileNames);
            }
        }

        public async Task DisplayBangumiDetails(ShowBangumiDetailsEvent e)
        {
            OpenAnimeDetails(e.AnimeId, e.AnimeTitle, e.ImageUrl, e.IsOnAir, e.SearchKeyword, e.ModifiedCallback);
        }

        private async Task<HomepageResponseV2> FetchHomepage()
        {
            return await UserManager.GetHomepage();
        }

        /// <summary>
        ///     跳转至播放源
        /// </summary>
        [Injection("PlayerPage")]
        public async Task NavigateToSourceSeries(Search.SearchResourceEvent e)
        {
            FrameHelperManager.Navigate("/Pages/Search/SearchResourcePage.xaml", e, (o) => { });
        }
    }
}
