/*
 * Pauses or detaches download tasks. SwitchDownloadState pauses one given task or every selected
 * task, and DeleteRemove marks a task Deleted and shuts down its downloader; both skip tasks
 * already marked deleted.
 */
using Zensatec.Download;
using Torlatro.Log;
using Torlatro.Injection.ModernUI;
using System.Linq;
using System.Threading.Tasks;

namespace Torlatro.DownloadCenter
{
    public partial class DownloadCenterViewModel : InjectedNotifyPropertyChanged
    {
        private async Task SwitchDownloadState(TaskItem taskItem2)
        {
            // A non-null argument targets only that task; null falls back to every selected task,
            // copied into an array before any await.
            var taskItems = taskItem2 != null
                ? new[] { taskItem2 }
                : this.taskDictionary.Values.Where(item => item.IsSelected).ToArray();

            foreach (var taskItem in taskItems)
            {
                Logger.Info($"{PeldeRen.Client.App.GetCurrentMethodName()}{taskItem.Id}");
                if (taskItem.IsDeleted)
                {
                    continue;
                }
                // State changes to Paused only from Downloading, but Pause is awaited for any
                // non-deleted task that has a downloader.
                if (taskItem.DownloadState == DownloadState.Downloading)
                {
                    taskItem.DownloadState = DownloadState.Paused;
                }
                if (taskItem.Downloader == null)
                {
                    continue;
                }
                await taskItem.Downloader.Pause();
            }
        }

        private async Task DeleteRemove(TaskItem taskItem)
        {
            Logger.Info($"{PeldeRen.Client.App.GetCurrentMethodName()}{taskItem.Id}");
            if (taskItem.IsDeleted)
            {
                return;
            }
            // Completed tasks keep their state and downloader.
            if (taskItem.DownloadState == DownloadState.Completed)
            {
                return;
            }
            taskItem.DownloadState = DownloadState.Deleted;
            if (taskItem.Downloader != null)
            {
                // Files are kept on disk; unregistering and nulling the downloader means later
                // calls skip it.
                await taskItem.Downloader.Stop(removeFiles: false);
                this.downloadEngine.UnRegister(taskItem.Downloader);
                taskItem.Downloader = null;
            }
        }
    }
}
