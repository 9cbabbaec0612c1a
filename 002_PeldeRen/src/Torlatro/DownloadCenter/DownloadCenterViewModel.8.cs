using System.Threading.Tasks;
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
    }
}
