/*
 * Playlist commands for a view model: saving the playlist's entries to a text file one per line,
 * loading entries back from such a file, opening a detail panel for the selected item, and
 * re-sorting the list. Loading and sorting both change PlayListManager.PlayList and pass each
 * added path to AddFilesAsync, so the view gets the entries in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using FirstFloor.ModernUI.Presentation;
using Torlatro.Injection.ModernUI;
using Microsoft.Win32;
namespace PeldeRen.Client.Pages
{
    public partial class PlayListViewModel : InjectedNotifyPropertyChanged
    {
        private async void SaveToFileCommand() {
            SaveFileDialog dialogSave = new SaveFileDialog();
            dialogSave.Filter = Resources2.StringResources.GetString(73198);
            if (dialogSave.ShowDialog() == true) {
                // Each playlist entry becomes one line; if the dialog is cancelled, nothing is
                // written.
                File.WriteAllLines(dialogSave.FileName, PlayListManager.PlayList.ToArray());
            }
        }

        private async Task OpenDetailCommand() {
            // The panel opens only for a selected item that IsItemCachedAsync reports as cached;
            // otherwise the selection resets to -1.
            if (playListSelectedIndex >= 0 && await IsItemCachedAsync(playListSelectedIndex)) {
                await LoadDetailsAsync(playListSelectedIndex);
                IsDetailPanelVisible = true;
            } else {
                playListSelectedIndex = -1;
                IsDetailPanelVisible = false;
            }
            // Raised in both branches, so the view refreshes whether the panel opened or closed.
            OnPropertyChanged(Resources2.StringResources.GetString(73226));
        }

        private async void AddToPlaylistCommand() {
            OpenFileDialog dialogFileSelector = new OpenFileDialog();
            dialogFileSelector.Filter = Resources2.StringResources.GetString(73198);
            dialogFileSelector.Multiselect = false;
            if (dialogFileSelector.ShowDialog() == true) {
                string[] paths = File.ReadAllLines(dialogFileSelector.FileName);
                for (int i = 0; i < paths.Length; i++) {
                    string line = paths[i];
                    // Lines with this resource prefix are skipped rather than treated as paths.
                    if (line.StartsWith(Resources2.StringResources.GetString(49656))) {
                        continue;
                    }
                    // Relative lines resolve against the list file's folder: "a.mp3" in C:\m\l.txt
                    // gives C:\m\a.mp3.
                    string file = Path.IsPathRooted(line)
                        ? line
                        : Path.Combine(Path.GetDirectoryName(dialogFileSelector.FileName), line);
                    // Only existing files that AddFile accepts reach the view.
                    if (File.Exists(file) && PlayListManager.AddFile(file)) {
                        await AddFilesAsync(new string[] { file });
                    }
                }
            }
        }

        private async void SortPlaylistCommand(object para) {
            // The parameter must hold a field and a direction separated by '|'; parts[1] is read
            // unchecked.
            string[] parts = para.ToString().Split(new char[] { '|' });
            string sortBy = parts[0];
            bool ascending = parts[1] == Resources2.StringResources.GetString(73176);
            List<string> files = PlayListManager.PlayList.ToList();
            if (sortBy == Resources2.StringResources.GetString(60204)) {
                files = NaturalSort.NaturalSorter.SortNaturally(files);
                if (!ascending) {
                    // Descending order is the ascending result reversed.
                    files.Reverse();
                }
            }
            if (sortBy == Resources2.StringResources.GetString(73186)) {
                // Ordinal comparison of bare file names, so folders are ignored and uppercase
                // sorts before lowercase.
                files.Sort((string f1, string f2) => string.Compare(Path.GetFileName(f1), Path.GetFileName(f2), StringComparison.Ordinal));
                if (!ascending) {
                    files.Reverse();
                }
            }
            RefreshRelatedAsync();
            // The list is emptied and the files are added back one at a time in the new order,
            // so the reloaded list follows the sort.
            PlayListManager.ClearPlayList();
            foreach (string file in files) {
                PlayListManager.AddFile(file);
                await AddFilesAsync(new string[] { file });
            }
        }
    }
}
