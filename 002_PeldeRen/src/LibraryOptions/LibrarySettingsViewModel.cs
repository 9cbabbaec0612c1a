/*
 * Backs a settings page for the media library: library folders, the ignored files and folders
 * list, auto-add and the periodic refresh timer. The constructor reads starting values from
 * GlobalConfig.Library.Config and wires four commands to dialog-driven handlers. Most edits write
 * the new value back to that config object and call GlobalConfig.Library.Save() right away, so no
 * separate apply step exists. Adding or removing library folders goes through the injected
 * LibraryManager, and the visible list changes only when that manager reports success.
 */
using Zensatec.ClientModel;
using Zensatec.Configuration;
using FirstFloor.ModernUI.Presentation;
using FolderModels;
using PeldeRen.Client.Properties;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using DialogResult = System.Windows.Forms.DialogResult;

namespace LibraryOptions
{
    internal class LibrarySettingsViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Set by property injection through LibraryManager; the folder add and remove handlers
        /// dereference it with no null check.
        /// </summary>
        private ILibraryManager libraryManager;

        private ObservableCollection<FolderEntry> libraryFolderItems;

        private bool autoAddToLibrary;

        private bool enableRefreshTimer;

        private ushort refreshTimerPeriodMinutes;

        private ObservableCollection<string> ignoredFilesCollection;

        [Inject]
        public ILibraryManager LibraryManager
        {
            get
            {
                return libraryManager;
            }
            set
            {
                libraryManager = value;
            }
        }

        public LibrarySettingsViewModel()
        {
            // ReloadLists runs first so both bound collections exist before any command can touch
            // them.
            ReloadLists();
            autoAddToLibrary = GlobalConfig.Library.Config.AutoAddToLibrary;
            enableRefreshTimer = GlobalConfig.Library.Config.EnableRefreshTimer;
            // The stored period is cast straight to ushort here, so it skips the 1 to 2880 clamp
            // that the property setter applies.
            refreshTimerPeriodMinutes = (ushort)GlobalConfig.Library.Config.RefreshTimerPeriodMinutes;
            IgnoredExtensionText = string.Join("", GlobalConfig.Library.Config.IgnoredExtensions ?? new string[0]);
            // No can-execute delegate is passed to any of the four commands.
            AddFolderCommand = new RelayCommand(AddFolder, null);
            RemoveCommand = new RelayCommand(RemoveFolder, null);
            AddIgnoreFileCommand = new RelayCommand(AddIgnoreFile, null);
            AddIgnoreFolderCommand = new RelayCommand(AddIgnoreFolder, null);
        }

        private void AddIgnoreFile(object a)
        {
            OpenFileDialog openFileDialog2 = new OpenFileDialog
            {
                Filter = "All Files|*.*",
                Title = "添加需要忽略的文件"
            };
            OpenFileDialog dialog = openFileDialog2;
            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            string fileName = dialog.FileName;

            // The duplicate test ignores case, so picking "C:\A.txt" when "c:\a.txt" is already
            // listed adds nothing and leaves the saved config unchanged.
            if (IgnoredFilesCollection.Any(f => f.Equals(fileName, StringComparison.CurrentCultureIgnoreCase)))
            {
                return;
            }

            IgnoredFilesCollection.Add(fileName);
            // The whole list is copied back into config and saved, so the UI list and the stored
            // array hold the same entries after each add.
            GlobalConfig.Library.Config.IgnoredFiles = IgnoredFilesCollection.ToArray<string>();
            GlobalConfig.Library.Save();
        }

        private void AddIgnoreFolder(object a)
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog
            {
                Description = "请选择需要忽略的文件夹",
                ShowNewFolderButton = false
            };
            if (folderDialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            string path = folderDialog.SelectedPath;

            // Folder entries are stored with a trailing backslash, e.g. "D:\Music" becomes
            // "D:\Music\", and the duplicate check on the next line compares that normalised form.
            if (!path.EndsWith("\\"))
            {
                path = path + "\\";
            }

            if (IgnoredFilesCollection.Any(f => f.Equals(path, StringComparison.CurrentCultureIgnoreCase)))
            {
                return;
            }

            IgnoredFilesCollection.Add(path);
            GlobalConfig.Library.Config.IgnoredFiles = IgnoredFilesCollection.ToArray<string>();
            GlobalConfig.Library.Save();
        }

        public void ReloadLists()
        {
            // A null config array becomes an empty list, and each stored path string is cast to
            // FolderEntry. Assigning new collections through the setters raises change
            // notifications so bindings pick up the new instances.
            LibraryFolderItems = new ObservableCollection<FolderEntry>(from f in GlobalConfig.Library.Config.LibraryFolders ?? new string[0] select (FolderEntry)f);
            IgnoredFilesCollection = new ObservableCollection<string>(GlobalConfig.Library.Config.IgnoredFiles ?? new string[0]);
        }

        private void AddFolder(object a)
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog
            {
                ShowNewFolderButton = true,
                Description = Resources.ShY7esCUtw()
            };
            if (folderDialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            string path = folderDialog.SelectedPath;

            // The duplicate test compares against each entry's FolderPath, ignoring case, before
            // the manager is called.
            if (LibraryFolderItems.FirstOrDefault((FolderEntry lfi) => lfi.FolderPath.Equals(path, StringComparison.CurrentCultureIgnoreCase)) != null)
            {
                return;
            }

            // The folder appears in the list only if the manager accepts it, so a rejected path
            // leaves the UI unchanged. The string is converted to FolderEntry when added.
            if (LibraryManager.AddLibraryFolder(path))
            {
                LibraryFolderItems.Add(path);
            }
        }

        /// <summary>
        /// The command parameter must be a FolderEntry, and anything else is ignored. The handler
        /// is async void, so exceptions after the await are not returned to the command caller.
        /// </summary>
        private async void RemoveFolder(object a)
        {
            FolderEntry item = a as FolderEntry;

            if (item == null)
            {
                return;
            }

            MessageBoxEvent ms = new MessageBoxEvent("确定要将文件夹 \"" + item.FolderName + "\" (" + item.FolderPath + ") 移出媒体库吗？", "请确认操作", MessageBoxButton.YesNo);
            // Waits for the confirmation prompt, and its answer is read from the event object
            // afterwards.
            await ms.Invoke(null);

            if (ms.MessageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }

            // Removal needs both a Yes answer and a true result from the manager, and only then is
            // the entry dropped from the bound list.
            if (LibraryManager.RemoveLibraryFolder(item.FolderPath))
            {
                LibraryFolderItems.Remove(item);
            }
        }

        public ObservableCollection<FolderEntry> LibraryFolderItems
        {
            get
            {
                return libraryFolderItems;
            }
            set
            {
                libraryFolderItems = value;
                OnPropertyChanged(nameof(LibraryFolderItems));
            }
        }

        public ushort RefreshTimerPeriodMinutes
        {
            get
            {
                return refreshTimerPeriodMinutes;
            }
            set
            {
                refreshTimerPeriodMinutes = value;
                // Out-of-range values are clamped before saving, e.g. 0 is stored as 1 and 5000 as
                // 2880.
                if (refreshTimerPeriodMinutes < 1)
                {
                    refreshTimerPeriodMinutes = 1;
                }

                if (refreshTimerPeriodMinutes > 2880)
                {
                    refreshTimerPeriodMinutes = 2880;
                }

                OnPropertyChanged(nameof(RefreshTimerPeriodMinutes));
                GlobalConfig.Library.Config.RefreshTimerPeriodMinutes = refreshTimerPeriodMinutes;
                GlobalConfig.Library.Save();
            }
        }

        public bool AutoAddToLibrary
        {
            get
            {
                return autoAddToLibrary;
            }
            set
            {
                autoAddToLibrary = value;
                GlobalConfig.Library.Config.AutoAddToLibrary = autoAddToLibrary;
                GlobalConfig.Library.Save();
                OnPropertyChanged(nameof(AutoAddToLibrary));
            }
        }

        /// <summary>
        /// Set once in the constructor and never updated, so edits to the ignored extensions in
        /// config after construction are not reflected here.
        /// </summary>
        public string IgnoredExtensionText { get; }

        public bool EnableRefreshTimer
        {
            get
            {
                return enableRefreshTimer;
            }
            set
            {
                enableRefreshTimer = value;
                OnPropertyChanged(nameof(EnableRefreshTimer));
                GlobalConfig.Library.Config.EnableRefreshTimer = enableRefreshTimer;
                GlobalConfig.Library.Save();
            }
        }

        public ObservableCollection<string> IgnoredFilesCollection
        {
            get
            {
                return ignoredFilesCollection;
            }
            set
            {
                ignoredFilesCollection = value;
                OnPropertyChanged(nameof(IgnoredFilesCollection));
            }
        }

        /// <summary>
        /// Each path is removed from both the bound list and a copy of the config array, so both
        /// stay in step. A path that is not present is skipped without error, and only its first
        /// matching entry is removed.
        /// </summary>
        public void RemoveIgnoredFiles(string[] a)
        {
            List<string> folder = GlobalConfig.Library.Config.IgnoredFiles.ToList();

            string[] array = a;
            for (int i = 0; i < array.Length; i++)
            {
                string file = array[i];
                IgnoredFilesCollection.Remove(file);
                folder.Remove(file);
            }

            // The filtered copy replaces the config array and is saved once, after the whole
            // batch.
            GlobalConfig.Library.Config.IgnoredFiles = folder.ToArray();
            GlobalConfig.Library.Save();
        }

        public ICommand AddFolderCommand { get; set; }

        public ICommand RemoveCommand { get; set; }

        public ICommand AddIgnoreFileCommand { get; set; }

        public ICommand AddIgnoreFolderCommand { get; set; }
    }
}
