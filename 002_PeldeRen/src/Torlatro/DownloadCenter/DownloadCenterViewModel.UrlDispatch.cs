using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Data;
using Zensatec.Configuration;
using Torlatro.Injection.ModernUI;

namespace Torlatro.DownloadCenter
{
    public partial class DownloadCenterViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Being async, any exception thrown by StartTasks faults the returned task.
        /// </summary>
        private async Task StartTaskAsync(TaskItem item)
        {
            // One-element array reuses the batch path.
            StartTasks(new TaskItem[] { item });
        }

        /// <summary>
        /// The view over the shown tasks, refreshed when a task's files are complete.
        /// </summary>
        public ICollectionView FilesView => TaskCollectionOnUi == null ? null : CollectionViewSource.GetDefaultView(TaskCollectionOnUi);

        /// <summary>
        /// A start-up link: an existing .torrent opens the add dialog, anything else the magnet dialog.
        /// </summary>
        private async Task DispatchUrlAsync(string url)
        {
            if (downloadEngine.CheckValid(url))
            {
                BrowseTorrentFile(url);
            }
            else
            {
                AddMagnetLink(url);
            }
        }

        /// <summary>
        /// A link added in the background, into the download folder, without a dialog.
        /// </summary>
        private async Task DispatchUrlInBackgroundAsync(string url)
        {
            await AddDownloadTask(new AddDownloadTaskEvent
            {
                MagnetUrl = url,
                SavePath = GlobalConfig.Connection.Config.DownloadSaveDirectory,
                SkipIfTaskExists = true
            });
        }
    }
}
