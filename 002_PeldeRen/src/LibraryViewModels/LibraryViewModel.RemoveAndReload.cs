/*
 * Handles library commands that reload the library or remove selected video files from it. Both
 * removal paths take a List<VideoFile> as the command parameter and ask for Yes/No confirmation.
 * They then remove the entries through LibraryManager and drop them from allVideoFiles and
 * DisplayedLibraryItemsWithFilter. Removal without deletion adds paths to the saved ignored-files
 * list, while the other path deletes each file from disk.
 */
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace LibraryViewModels {
    internal partial class LibraryViewModel : InjectedNotifyPropertyChanged {
        private async void ReloadWithoutFilterTask() {
            // Passes a predicate that returns false for every file, instead of currentFilter.
            await RefreshLibrariesAsync(vf => false);
        }

        private async void RemoveFileWithoutDelTask(object obj) {
            List<VideoFile> list = obj as List<VideoFile>;
            // A null, non-list or empty parameter does nothing and shows no prompt.
            if (list != null && list.Any()) {
                MessageBoxEvent m = new MessageBoxEvent("确定将选中的" + list.Count + "个文件移除库中吗？", "确定", MessageBoxButton.YesNo);
                await m.Invoke();
                if (m.MessageBoxResult == MessageBoxResult.Yes) {
                    await LibraryManager.RemoveVideoFilesByEntities(list.ToArray());
                    // Seeding the set with the existing ignored files keeps earlier entries, and
                    // duplicate paths collapse into one.
                    HashSet<string> hashSet = new HashSet<string>(GlobalConfig.Library.Config.IgnoredFiles);
                    foreach (VideoFile item in list) {
                        allVideoFiles.Remove(item);
                        DisplayedLibraryItemsWithFilter.Remove(item);
                        // Standalone files leave the library but are not added to the ignored
                        // list.
                        if (item.IsStandalone)
                            continue;
                        hashSet.Add(item.Path);
                    }
                    // The config is written back and saved once, after the loop.
                    GlobalConfig.Library.Config.IgnoredFiles = hashSet.ToArray();
                    GlobalConfig.Library.Save();
                    if (!DisplayedLibraryItemsWithFilter.Any())
                        DisplayedLibraryItemsWithFilter.Clear();
                }
            }
        }

        private async void RemoveFileAndDelTask(object obj) {
            List<VideoFile> list = obj as List<VideoFile>;
            if (list != null && list.Any()) {
                MessageBoxEvent m = new MessageBoxEvent("确定将选中的" + list.Count + "个文件从硬盘删除吗？", "确定", MessageBoxButton.YesNo);
                await m.Invoke();
                if (m.MessageBoxResult == MessageBoxResult.Yes) {
                    // Library entries are removed before any disk deletion, so a file that fails
                    // to delete is still gone from the library.
                    await LibraryManager.RemoveVideoFilesByEntities(list.ToArray());
                    foreach (VideoFile item in list) {
                        allVideoFiles.Remove(item);
                        DisplayedLibraryItemsWithFilter.Remove(item);
                        // A failed delete is logged and the loop goes on with the remaining files.
                        try {
                            File.Delete(item.Path);
                        }
                        catch (Exception ex) {
                            Logger.Debug(ex, "", "", 251);
                        }
                    }
                    if (!DisplayedLibraryItemsWithFilter.Any())
                        DisplayedLibraryItemsWithFilter.Clear();
                }
            }
        }

        private async void RefreshViewTask() {
            await RefreshLibrariesAsync(currentFilter);
            // Refreshing the collection view after the reload makes it apply its sorting and
            // filtering again.
            GetCollectionView().Refresh();
        }
    }
}
