/*
 * Saves the download tasks to an XML file in the data directory, restores them at start, and
 * builds the filtered, sorted list the UI shows. LoadTasks reads the list and makes a downloader
 * from the stored torrent for each task not yet marked LazyLoad. It then resets active states to
 * Stopped, fills defaults, saves the list back and rebuilds the displayed collection. Shutdown
 * copies each downloader's file list into its task before SaveTasks writes the whole dictionary
 * and the engine is stopped. Reads and writes of the task file are serialized on fileLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Zensatec.Download;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Microsoft.Win32;

namespace Torlatro.DownloadCenter
{
    public partial class DownloadCenterViewModel : InjectedNotifyPropertyChanged
    {
        public int DownloadingTaskCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Counts only tasks in Downloading, so Seeding and Starting tasks are left out.
                return taskDictionary.Values.Count(item => item.DownloadState == DownloadState.Downloading);
            }
        }

        public List<string> DownloadingFilePaths
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ToArray takes a snapshot of the values before filtering. Tasks without a
                // downloader are dropped first because GetFiles is called on it. Unlike
                // DownloadingTaskCount, Seeding tasks are included here. Each task's files are
                // flattened into one list of paths.
                return taskDictionary.Values.ToArray().Where(task => task.Downloader != null)
                    .Where(task => task.DownloadState == DownloadState.Downloading || task.DownloadState == DownloadState.Seeding)
                    .Select(task => task.Downloader.GetFiles())
                    .SelectMany(files => files.Select(file => file.FilePath)).ToList();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ExportTaskFile(object a)
        {
            // Commands pass their parameter as object, and anything that is not a TaskItem, null
            // included, is ignored.
            var taskItem = a as TaskItem;
            if (taskItem == null)
            {
                return;
            }
            // The torrent is looked up by task Id under dataDirectory, the same path LoadTasks
            // builds. If it is missing, no dialog is shown.
            var filePath = Path.Combine(dataDirectory, (string)GetIndexedValue(7734), taskItem.Id + ".torrent");
            if (!File.Exists(filePath))
            {
                return;
            }
            var versionDialog = new SaveFileDialog
            {
                DefaultExt = ".torrent",
                Filter = "服务0文件" + "|*.torrent|所有文件|*.*",
                Title = (string)GetIndexedValue(5116),
                AddExtension = true,
                FileName = taskItem.Title + ".torrent"
            };
            // ShowDialog returns bool?, so a cancelled or closed dialog (false or null) skips the
            // copy.
            if (versionDialog.ShowDialog() == true)
            {
                // Overwrite is true, so choosing an existing file in the dialog replaces it
                // instead of throwing.
                File.Copy(filePath, versionDialog.FileName, true);
            }
        }

        /// <summary>
        /// 停止下载时保存任务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Shutdown()
        {
            //获取文件信息
            foreach (var t in taskDictionary.Values)
            {
                // Tasks without a downloader keep whatever Files they already held.
                if (t.Downloader != null)
                {
                    t.Files = t.Downloader.GetFiles();
                }
            }

            //保存任务信息
            SaveTasks();
            // Runs after the save and blocks the caller until the asynchronous stop completes.
            downloadEngine.StopEngine().GetAwaiter().GetResult();
        }

        /// <summary>
        /// 保存任务信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveTasks()
        {
            try
            {
                // CreateDirectory does nothing when the directory already exists, so this is
                // harmless on every save.
                Directory.CreateDirectory(dataDirectory);
                var path = Path.Combine(dataDirectory, (string)GetIndexedValue(8232));
                lock (fileLock)
                {
                    var serializer = new XmlSerializer(typeof(List<TaskItem>));
                    // FileMode.Create truncates an existing file, so the stored list is replaced
                    // as a whole rather than merged.
                    using (var outputStream = new FileStream(path, FileMode.Create))
                    {
                        serializer.Serialize(outputStream, taskDictionary.Values.ToList());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including serialization errors, is logged and swallowed, so
                // Shutdown still goes on to stop the engine.
                Logger.Warning(ex, "保存下载任务时发生错误", ".\\Modules\\DownloadModule.cs", 861);
            }
        }

        /// <summary>
        /// 加载保存的任务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadTasks()
        {
            var path = Path.Combine(dataDirectory, (string)GetIndexedValue(8232));
            // With no task file there is nothing to restore. Because this return comes before the
            // final SaveTasks, no file is created and the collection is not refreshed.
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                lock (fileLock)
                {
                    List<TaskItem> taskList;
                    var serializer = new XmlSerializer(typeof(List<TaskItem>));
                    using (var outputStream = File.OpenRead(path))
                    {
                        taskList = (List<TaskItem>)serializer.Deserialize(outputStream);
                    }
                    foreach (var task in taskList)
                    {
                        // Tasks whose LazyLoad is already true are restored without a downloader,
                        // and their Downloader stays null. Downloading, DownloadingFilePaths and
                        // Shutdown all skip tasks whose Downloader is null.
                        // A task whose downloader can't be made, such as one whose stored torrent
                        // is gone, stays in the list without one, and the rest still load.
                        if (!task.LazyLoad)
                        {
                            try
                            {
                                var torrentPath = Path.Combine(dataDirectory, (string)GetIndexedValue(7734), task.Id + ".torrent");
                                // The task's Ignore value is passed to the engine under a
                                // looked-up key, and the asynchronous creation is waited on
                                // synchronously.
                                task.Downloader = downloadEngine.CreateDownloader(torrentPath, task.SavePath,
                                    new Dictionary<string, string> { { (string)GetIndexedValue(7814), task.Ignore } }).GetAwaiter().GetResult();
                                task.Files = task.Downloader.GetFiles();
                                // A new downloader reports Stopped, which the queue takes for waiting,
                                // so a paused task is paused again.
                                if (task.DownloadState == DownloadState.Paused)
                                {
                                    task.Downloader.Pause().GetAwaiter().GetResult();
                                }
                                // Set only after the downloader was made and, if needed, paused.
                                // Since SaveTasks writes this flag, later loads restore this task
                                // without a downloader.
                                task.LazyLoad = true;
                            }
                            catch (Exception ex)
                            {
                                task.Downloader = null;
                                Logger.Warning(ex, "加载保存的任务时发生错误", ".\\Modules\\DownloadModule.cs", 911);
                            }
                        }

                        // A missing Ignore deserializes as null, and replacing it with an empty
                        // string keeps later uses from seeing null.
                        task.Ignore = task.Ignore ?? "";

                        // Active states do not survive a restart, so they become Stopped, while
                        // Paused and other states are kept.
                        if (task.DownloadState == DownloadState.Downloading
                            || task.DownloadState == DownloadState.Starting
                            || task.DownloadState == DownloadState.Seeding
                            || task.DownloadState == DownloadState.WaitingForStart)
                        {
                            task.DownloadState = DownloadState.Stopped;
                        }

                        // Tasks with no CreatedTime get the load time, which sorts them after
                        // earlier tasks when ordering by time ascending.
                        task.CreatedTime = task.CreatedTime ?? DateTime.Now;
                        // Indexer assignment means a duplicate Id in the file keeps the last entry
                        // instead of throwing.
                        taskDictionary[task.Id] = task;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "加载保存的任务时发生错误", ".\\Modules\\DownloadModule.cs", 911);
            }
            // This runs even after a load error, so a task file that could not be read is replaced
            // by the in-memory list. It also stores the Stopped states and defaults set above.
            SaveTasks();
            RefreshTaskCollection();
        }

        /// <summary>
        /// 排序并更新
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshTaskCollection()
        {
            IEnumerable<TaskItem> itemsOnUi;
            // Filter 2 takes every state except Downloading, so Seeding and Paused tasks appear
            // there. An unknown filter index throws.
            switch (SelectedTaskFilter)
            {
                case 0:
                    itemsOnUi = taskDictionary.Values;
                    break;
                case 1:
                    itemsOnUi = taskDictionary.Values.Where(item => item.DownloadState == DownloadState.Downloading);
                    break;
                case 2:
                    itemsOnUi = taskDictionary.Values.Where(item => item.DownloadState != DownloadState.Downloading);
                    break;
                case 3:
                    itemsOnUi = taskDictionary.Values.Where(item => item.Type == TaskType.Bt);
                    break;
                case 4:
                    itemsOnUi = taskDictionary.Values.Where(MatchesSearch);
                    break;
                default:
                    throw new ArgumentException();
            }
            switch (SortType)
            {
                case TaskSortType.Time:
                    itemsOnUi = itemsOnUi.OrderBy(item => item.CreatedTime);
                    break;
                case TaskSortType.Type:
                    itemsOnUi = itemsOnUi.OrderBy(item => item.Type.ToString());
                    break;
                case TaskSortType.Name:
                    itemsOnUi = itemsOnUi.OrderBy(item => item.Title);
                    break;
                case TaskSortType.Status:
                    // Status sorts descending by enum value. The Reverse below applies here too,
                    // so SortAsAsc false gives ascending enum order.
                    itemsOnUi = itemsOnUi.OrderByDescending(item => item.DownloadState);
                    break;
                case TaskSortType.Size:
                    itemsOnUi = itemsOnUi.OrderBy(item => item.UncompleteSize);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (SortAsAsc == false)
            {
                // Reverse flips the whole sorted sequence instead of re-sorting, so items with
                // equal keys also swap their relative order.
                itemsOnUi = itemsOnUi.Reverse();
            }

            // A new collection is assigned each time rather than the existing one being edited.
            TaskCollectionOnUi = new System.Collections.ObjectModel.ObservableCollection<TaskItem>(itemsOnUi);
        }

        private static object GetIndexedValue(int index)
        {
            return Resources2.StringResources.GetString(index);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestartTaskItem(object a)
        {
            // This is a hard cast, so a non-TaskItem parameter throws InvalidCastException, unlike
            // ExportTaskFile, which returns quietly.
            StartTasks(new TaskItem[] { (TaskItem)a });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteTaskOnly(object a)
        {
            // The parameter is passed on with as, so a non-TaskItem arrives as null. This call
            // differs from DeleteTaskAndFiles only in its last flag.
            RemoveTasksAsync(a as TaskItem, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteTaskAndFiles(object a)
        {
            RemoveTasksAsync(a as TaskItem, false, true);
        }
    }
}
