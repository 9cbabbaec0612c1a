/*
 * Handles the playlist's file actions: loading the selected entry, adding files picked in a
 * dialog, adding supported media from a whole folder tree, and removing selected entries. Each new
 * path must first be accepted by PlayListManager.AddFile before AddFilesAsync is awaited for it
 * alone. Removal indexes the view's PlayList and PlayListManager.PlayList with the same index, so
 * the two lists must stay aligned.
 */
using Microsoft.Win32;
using System.Linq;
using System.Threading.Tasks;
using System;
using Zensatec.ClientModel;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.EventService;
using System.Windows;
using Torlatro.EventService.Event;
using System.IO;
using Torlatro.Log;

namespace PeldeRen.Client.Pages
{
    /// <summary>
    ///   PlayList page view model
    /// </summary>
    public partial class PlayListViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        ///   Load a file
        /// </summary>
        private async void LoadFile()
        {
            // A negative index means nothing is selected, so nothing is loaded.
            if (PlayListSelectedIndex >= 0)
            {
                await FrameHelperManager.LoadFile(PlayListManager.PlayList[PlayListSelectedIndex]);
            }
        }
        /// <summary>
        /// 添加文件
        /// </summary>
        private async Task AddFile()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = true;
            ofd.Filter = BuildFileListString();
            if (ofd.ShowDialog() == true)
            {
                foreach (var item in ofd.FileNames)
                {
                    // A path that AddFile rejects is skipped; accepted files are passed on one at
                    // a time, in dialog order.
                    if (PlayListManager.AddFile(item))
                    {
                        await AddFilesAsync(new string[] { item });
                    }
                }
            }
        }

        /// <summary>
        /// 添加整个文件夹
        /// </summary>
        private async Task AddFolder()
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) return;
            string folderName = dlg.SelectedPath;
            try
            {
                // The enumeration is lazy, so an IOException can arise partway through, and files
                // added before it stay in the list.
                var fileList = Directory.EnumerateFiles(@folderName, @"*", SearchOption.AllDirectories);
                foreach (var s in fileList)
                {
                    if (!FrameHelperManager.IsMediaFileSupported(s))
                        continue;
                    if (!PlayListManager.AddFile(s))
                        continue;
                    await AddFilesAsync(new string[] { s });
                }
            }
            catch (IOException ex)
            {
                // IO failures are shown to the user, while other exceptions are only logged.
                await new MessageBoxEvent(string.Format("遍历文件夹出错: {0},{1}。", ex.GetType(), ex.Message), "", MessageBoxButton.OK).Invoke();
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "PlayListViewModel", "AddFolder");
            }
        }
        /// <summary>
        /// 移除播放列表中选中的项
        /// </summary>
        private async void ClearAll()
        {
            int count = PlayList.Count();
            // Walking backwards keeps the indices not yet visited valid; with items 1 and 3
            // selected out of 5, removing 3 first leaves 1 in place.
            for (int i = count - 1; i >= 0; i--)
            {
                if (!PlayList[i].IsSelected)
                    continue;
                await PlayListManager.RemoveFile(PlayListManager.PlayList[i]);
                PlayList.RemoveAt(i);
            }
            // The old selection may point at a removed entry, so it is cleared.
            PlayListSelectedIndex = -1;
        }
    }
}
