/*
 * Removes download tasks, either one given task or every selected one, after optional yes/no
 * prompts, and saves and refreshes the task list at the end. If the player's current URI names a
 * torrent matching one of the tasks, playback is stopped before removal. Removal has two stages. A
 * task not yet flagged deleted goes through DeleteRemove and is flagged. A flagged task, or any
 * task when files are removed, has its downloader stopped or its files deleted, its cache file
 * deleted and its dictionary entry dropped. Small handlers forward speed-limit and add-task events
 * to the engine.
 */
using System;
using System.Linq;
using System.Net.Http;
using Torlatro.EventService;

namespace Torlatro.DownloadCenter
{
    public partial class DownloadCenterViewModel : Torlatro.Injection.ModernUI.InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Being async void, callers cannot await it and see no exceptions from it; control returns
        /// to the caller at the first await.
        /// </summary>
        public async void RemoveTasksAsync(Torlatro.DownloadCenter.TaskItem task, bool supressWindow = false, bool removeFiles = false)
        {
            // A null task means "act on every selected entry in taskDictionary".
            Torlatro.DownloadCenter.TaskItem[] taskItems = ((task != null) ? new DownloadCenter.TaskItem[1]
            {
                task
            } : this.taskDictionary.Values.Where((DownloadCenter.TaskItem ti) => ti.IsSelected).ToArray());
            // With nothing to remove it returns before any prompt, so nothing is saved or
            // refreshed.
            if (!taskItems.Any())
            {
                return;
            }
            if (!supressWindow)
            {
                // The message gets a newline and then each task title on its own line; removeFiles
                // only picks which text is shown.
                Torlatro.EventService.Event.MessageBoxEvent messageBoxEvent = new Torlatro.EventService.Event.MessageBoxEvent(string.Format(removeFiles ? "确定要从列表中清除下列下载任务吗？文件也将被一并删除{0}{1}" : "确定要从列表中清除下列下载任务吗？{0}{1}", Environment.NewLine, string.Join(Environment.NewLine, taskItems.Select((DownloadCenter.TaskItem ti) => ti.Title))), "清除任务", System.Windows.MessageBoxButton.YesNo);
                await messageBoxEvent.Invoke(null);
                // Only an explicit No cancels; any other result goes on with removal.
                if (messageBoxEvent.MessageBoxResult == System.Windows.MessageBoxResult.No)
                {
                    return;
                }
            }
            if (this.CurrentContext.CurrentUri != null)
            {
                HashFilter filter = new HashFilter();
                // The torrent query parameter of the current URI is compared against each task
                // through HashFilter.MatchesHash.
                filter.hash = System.Web.HttpUtility.ParseQueryString(this.CurrentContext.CurrentUri.Query)["torrent"];
                if (taskItems.Any(filter.MatchesHash))
                {
                    if (!supressWindow)
                    {
                        Torlatro.EventService.Event.MessageBoxEvent confirmEvent = new Torlatro.EventService.Event.MessageBoxEvent("清除任务后下载任务将被自动停止，是否继续？", "清除任务", System.Windows.MessageBoxButton.YesNo);
                        await confirmEvent.Invoke(null);
                        if (confirmEvent.MessageBoxResult == System.Windows.MessageBoxResult.No)
                        {
                            return;
                        }
                    }
                    // Playback is stopped before any downloader is stopped or any file deleted.
                    await Torlatro.EventService.EventHub.Enqueue<PeldeRen.Client.Player.PlayerControlEvent>("PlayerControl", PeldeRen.Client.Player.PlayerControlEvent.Stop, null);
                }
            }
            Torlatro.DownloadCenter.TaskItem[] array = taskItems;
            Torlatro.DownloadCenter.TaskItem task2;
            foreach (Torlatro.DownloadCenter.TaskItem item in array)
            {
                Torlatro.Log.Logger.Info("Removing " + item.Id);
                // Both operands are plain bools. A first removal without removeFiles takes the
                // else branch and leaves the entry listed. Removing the same task again takes this
                // branch and drops it.
                if (item.IsDeleted | removeFiles)
                {
                    if (item.Downloader != null)
                    {
                        // When a downloader exists, file removal is left to Stop(removeFiles); the
                        // manual deletion below runs only when there is none.
                        await item.Downloader.Stop(removeFiles);
                        this.downloadEngine.UnRegister(item.Downloader);
                    }
                    else if (removeFiles)
                    {
                        // Only paths that exist are tried, and a failed delete is logged at debug
                        // level so the remaining files are still processed.
                        foreach (Zensatec.Download.DownloadingFileInfo file in item.Files.Where((Zensatec.Download.DownloadingFileInfo f) => System.IO.File.Exists(f.FilePath)))
                        {
                            try
                            {
                                System.IO.File.Delete(file.FilePath);
                            }
                            catch (Exception ex2)
                            {
                                Torlatro.Log.Logger.Debug(ex2, "文件删除失败");
                            }
                        }
                    }
                    // The Id + ".bt_cache" file in ContainingFolder is deleted on this path even
                    // when removeFiles is false.
                    string folderPath = System.IO.Path.Combine(item.ContainingFolder, item.Id + ".bt_cache");
                    if (System.IO.File.Exists(folderPath))
                    {
                        try
                        {
                            System.IO.File.Delete(folderPath);
                        }
                        catch (Exception ex4)
                        {
                            Torlatro.Log.Logger.Debug(ex4, "文件删除失败");
                        }
                    }
                    // The removed entry returned through task2 is not used.
                    this.taskDictionary.TryRemove(item.Id, out task2);
                }
                else
                {
                    await this.DeleteRemove(item);
                    item.IsDeleted = true;
                }
            }
            // Saving and refreshing happen once, after every task has been handled.
            this.SaveTasks();
            this.RefreshTaskCollection();
        }

        private async void ProcessTaskItem(object item2)
        {
            // The argument is cast directly, so anything other than a TaskItem throws.
            await this.DeleteRemove((Torlatro.DownloadCenter.TaskItem)item2);
        }

        private async System.Threading.Tasks.Task ChangeSettingsAsync(ChangeDownloadSettingsEvent e)
        {
            // Both limits are converted with ToKiloBytesLimit before they reach the engine.
            await this.downloadEngine.SetSpeedLimit(ToKiloBytesLimit(e.DownloadSpeedLimit), ToKiloBytesLimit(e.UploadSpeedLimit));
        }

        private async System.Threading.Tasks.Task AddDownloadTaskAsync(AddDownloadTaskEvent e)
        {
            await this.AddDownloadTask(e);
        }
    }
}
