/*
 * Holds the playlist view model's command handlers: two open modal dialogs, LoopMode passes
 * through to PlayListManager, and the step handlers each start one playlist operation.
 */
using System.Threading.Tasks;
using Torlatro.Injection.ModernUI;
using Zensatec.ClientModel;
using FirstFloor.ModernUI;
using InjectedWindows;

namespace PeldeRen.Client.Pages
{
    public partial class PlayListViewModel : InjectedNotifyPropertyChanged
    {
        public async Task SelectCurrentPlaying()
        {
            new PlayingListLocationMessageBox().ShowDialogEx();
        }

        /// <summary>
        /// Stores nothing locally, since reads and writes go straight to PlayListManager.LoopMode.
        /// </summary>
        public LoopMode LoopMode
        {
            get => PlayListManager.LoopMode;
            set => PlayListManager.LoopMode = value;
        }

        private async void OnAc2BiliExecuted(object a)
        {
            new PlatformSelectWindow().ShowDialogEx();
        }

        /// <summary>
        /// The command argument picks the operation: any non-null value clears the playlist, and
        /// null imports one.
        /// </summary>
        private void ProcessSelectionSteps(object a)
        {
            if (a != null)
                ClearPlayListAsync();
            else
                ImportPlayListAsync();
        }

        /// <summary>
        /// Like the other step handlers, this ignores its argument and calls one operation without
        /// awaiting it.
        /// </summary>
        private void ExecuteFirstStep(object a)
        {
            ExportPlayListAsync();
        }

        private void ExecuteSecondStep(object a)
        {
            RefreshRelatedAsync();
        }

        private void ExecuteThirdStep(object a)
        {
            ReloadMatchesAsync();
        }

        private void ExecuteFinalStep(object a)
        {
            LoadPlayListAsync();
        }
    }
}
