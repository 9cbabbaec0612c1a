/*
 * Lets the user choose files or a folder to add to the library. AddFiles shows a multi-select file
 * dialog and passes the chosen paths to RefreshLibraryGrids. AddFolder shows a folder browser and
 * registers the folder through LibraryManager. On success it raises a MessageBoxEvent and then
 * calls RefreshOnLoad. Each method stops early when its dialog is cancelled.
 */
using Zensatec.Cache;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Player;
using PeldeRen.Client.Pages.Library;
using PeldeRen.Client.Properties;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Net.Http;
using Zensatec.Entity;

namespace LibraryViewModels
{
    partial class LibraryViewModel : Torlatro.Injection.ModernUI.InjectedNotifyPropertyChanged
    {

        public async Task AddFiles()
        {
            var dialog = new System.Windows.Forms.OpenFileDialog()
            {
                CheckFileExists = true,
                Multiselect = true,

                Title = Resources2.StringResources.GetString(82700),
            };
            // Only Cancel aborts, so any other dialog result goes on to use FileNames.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) return;

            var files = dialog.FileNames;
            // The number of selected files is filled into the format string from the resources.
            Torlatro.Log.Logger.Info(string.Format(Resources2.StringResources.GetString(82726), files.Length));
            await RefreshLibraryGrids(files);
        }

        public async void AddFolder()
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = Resources2.StringResources.GetString(82796);
            dlg.ShowNewFolderButton = true;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            Torlatro.Log.Logger.Info(Resources2.StringResources.GetString(82820) + dlg.SelectedPath);

            // A false result logs the path with an extra resource suffix and returns, so no
            // message box or reload follows.
            if (!LibraryManager.AddLibraryFolder(dlg.SelectedPath))
            {
                Torlatro.Log.Logger.Info(Resources2.StringResources.GetString(82820) + dlg.SelectedPath + Resources2.StringResources.GetString(82932));
                return;
            }

            // RefreshOnLoad runs only after this awaited event invocation completes.
            await Torlatro.EventService.EventBaseExtension.Invoke<MessageBoxEvent>(new MessageBoxEvent(Resources2.StringResources.GetString(82872) + dlg.SelectedPath + Resources2.StringResources.GetString(82890), Resources2.StringResources.GetString(82910), MessageBoxButton.OK), null);
            RefreshOnLoad();
        }

    }
}
