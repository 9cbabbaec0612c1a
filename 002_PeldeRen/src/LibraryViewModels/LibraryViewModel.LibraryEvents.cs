/*
 * Handles library updates for a partial view model. RefreshLibraryGrids registers dropped files
 * with the library manager, then starts a background worker. The worker's events update the
 * in-memory video lists on the UI thread. ScanLocalDirectory does the first full load of the
 * library and its groupings, guarded by isGroupingEnabled. ClearThumbnails clears each video's
 * thumbnail path, deletes the image and saves the library.
 */
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Torlatro.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace LibraryViewModels
{
    internal partial class LibraryViewModel : Torlatro.Injection.ModernUI.InjectedNotifyPropertyChanged
    {
        #region LibraryManager Event
        public async Task RefreshLibraryGrids(string[] filePaths)
        {
            // Holds the paths returned by AddVideoFile rather than the input paths, so the worker
            // gets the paths the manager stored.
            var addFiles = new List<string>();
            //遍历所有选中的文件
            foreach (var filePath in filePaths)
            {
                Logger.Info("Fired Event RefreshLibraryGrids by " + filePath);
                // A failure on one file is logged and the loop goes on with the remaining files.
                try
                {
                    if (this.libraryManager.IsFileSupported(filePath) && File.Exists(filePath))
                    {
                        var vf = await this.libraryManager.AddVideoFile(filePath);
                        addFiles.Add(vf.Path);
                    }
                    else
                    {
                        Logger.Info($"Drop Path: {filePath}");
                    }
                }
                catch (Exception e)
                {
                    Logger.Warning(e, "RefreshLibraryGrids", "文件打开错误");
                }
            }
            // If a refresh is already running, new files are still added to the manager but no
            // second worker is started.
            if (addFiles.Any() && !this.IsRefreshingLibrary)
            {
                this.IsRefreshingLibrary = true;
                Logger.Info("Fired Leave Event RefreshLibraryGrids");
                // Progress<T> calls SetRefreshMessage on the synchronization context captured
                // here, so worker reports reach the UI thread.
                var reporter = new Progress<string>(this.SetRefreshMessage);
                var lbw = this.libraryManager.GetBackgroundWorker(reporter);
                //添加信息刷新回调
                lbw.VideoAdded += this.OnVideoAdded;
                lbw.VideoDeleted += this.OnVideoDeleted;
                lbw.VideoPropertyChanged += this.OnVideoPropertyChanged;
                lbw.WorkerFinished += this.OnRefreshCompleted;
                lbw.StartFiles(addFiles.ToArray());
            }
        }

        private void OnVideoDeleted(object sender, VideoUpdatedEventArgs e)
        {
            // Worker events come from a background thread; Invoke runs the list changes on the UI
            // thread and waits until they finish.
            Application.Current.Dispatcher.Invoke(() =>
            {
                allVideoFiles.Remove(e.VideoFile);
                DisplayedLibraryItemsWithFilter.Remove(e.VideoFile);
            });
        }

        private void OnVideoAdded(object sender, VideoUpdatedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                AddToGroupings(new VideoFile[] { e.VideoFile });
                allVideoFiles.Add(e.VideoFile);
                // A null filter shows every video; otherwise only videos the filter accepts are
                // displayed.
                if (currentFilter?.Invoke(e.VideoFile) ?? true)
                {
                    DisplayedLibraryItemsWithFilter.Add(e.VideoFile);
                }
            });
        }

        #endregion

        #region ScanLibrary Event

        private async Task ScanLocalDirectory()
        {
            // The flag is set only after all steps succeed, so an exception leaves it false and a
            // later call retries the scan.
            if (!isGroupingEnabled)
            {
                await libraryManager.Initialize();
                allVideoFiles = libraryManager.VideoFiles.ToList();
                AddToGroupings(allVideoFiles.ToArray());
                await RefreshLibrariesAsync(null);
                isGroupingEnabled = true;
                Logger.Info("ScanLocalDirectory successful");
            }
        }
        #endregion

        #region Catalogue Of Library

        public async Task ClearThumbnails(IEnumerable<VideoFile> videoFiles)
        {
            foreach (var videoFile in videoFiles)
            {
                string imagePath = videoFile.ImageFilePath;
                videoFile.ImageFilePath = null;
                try
                {
                    // Any exception, such as a null or missing path, is swallowed so the remaining
                    // videos are still cleared.
                    File.Delete(imagePath);
                }
                catch
                {
                }
            }
            libraryManager.Save();
        }

        #endregion
    }
}
