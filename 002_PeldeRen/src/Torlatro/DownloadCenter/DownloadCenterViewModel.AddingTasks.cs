/*
 * Adds BitTorrent download tasks from torrent files or magnet links, then starts or resumes them
 * and keeps each task's displayed status in step with its downloader. Magnet links and browsed
 * files both go through AddTorrentFiles, which shows the add dialog, stores a copy of each torrent
 * in the data directory, and creates or updates entries in taskDictionary. Tasks are saved and
 * started from there. StartTasks rebuilds missing downloaders from that stored copy and holds back
 * new downloads once the configured task limit is reached. RefreshSingleTaskStatus copies
 * progress, speeds and state from the downloader, and during seeding it decides when to call
 * SwitchDownloadState.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using App.UiDispatch;
using Zensatec.Configuration;
using Zensatec.Download;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Microsoft.Win32;
using Newtonsoft.Json;
using PeldeRen.Client.Properties;

namespace Torlatro.DownloadCenter {
  /// <summary>
  /// 下载中心ViewModel类
  /// </summary>
  public partial class DownloadCenterViewModel : InjectedNotifyPropertyChanged {
    /// <summary>
    /// 刷新单个任务相关状态属性
    /// </summary>
    /// <param name="taskItem"></param>
    /// <param name="processStatusChangedEvent"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshSingleTaskStatus(TaskItem taskItem, bool processStatusChangedEvent) {
      // A task without a downloader has nothing to read from, so all of its fields keep their last
      // values.
      if (taskItem.Downloader == null) {
        return;
      }

      taskItem.DownloadedBytes = taskItem.Downloader.TotalDownloaded;
      taskItem.DownloadSpeed = taskItem.Downloader.DownloadSpeed;
      taskItem.UploadSpeed = taskItem.Downloader.UploadSpeed;
      // The state before this refresh is captured so that transitions such as Downloading to
      // Seeding can be detected further down.
      var oldState = taskItem.DownloadState;
      // An error or pause from the downloader does not override a task the manager holds as
      // Stopped or Metadata, so a queued task keeps its waiting state.
      if ((taskItem.Downloader.State == DownloadState.Error || taskItem.Downloader.State == DownloadState.Paused) &&
          (taskItem.DownloadState == DownloadState.Stopped ||
           taskItem.DownloadState == DownloadState.Metadata)) {
        taskItem.DownloadState = taskItem.DownloadState;
      }
      else {
        taskItem.DownloadState = taskItem.Downloader.State;
      }

      if (oldState != taskItem.DownloadState) {
        Logger.Info($"{oldState} => {taskItem.DownloadState}");
      }

      if (taskItem.DownloadSpeed > 0) {
        // Remaining time is the remaining bytes divided by the current speed; for example,
        // 1,000,000 bytes left at 100,000 bytes per second gives 10 seconds.
        TimeSpan remain = TimeSpan.FromSeconds((taskItem.TotalBytes - taskItem.DownloadedBytes) / taskItem.DownloadSpeed);
        taskItem.RemainTime = Convert.ToInt64(remain.TotalSeconds);
      }
      else {
        // With no speed, a downloading task gets long.MaxValue as an unknown remaining time, and
        // any other state gets -1.
        taskItem.RemainTime = taskItem.Downloader.State == DownloadState.Downloading ? long.MaxValue : -1L;
      }

      taskItem.Progress = taskItem.Downloader.Progress;
      // Everything below applies only to seeding tasks.
      if (taskItem.DownloadState != DownloadState.Seeding) {
        return;
      }

      // On entering Seeding, FirstFinishTime is set only the first time, and UpdatedTime starts
      // the seeding clock used below, so on that same call the elapsed time is about zero.
      if (oldState != DownloadState.Seeding) {
        if (taskItem.FirstFinishTime == null) {
          taskItem.FirstFinishTime = DateTime.Now;
        }

        taskItem.UpdatedTime = DateTime.Now;
      }

      // StartTasks passes false, so refreshes made while starting never refresh the view or stop
      // seeding.
      if (!processStatusChangedEvent) {
        return;
      }

      // A task that has just finished downloading refreshes FilesView asynchronously on the UI
      // thread.
      if (oldState == DownloadState.Downloading) {
        DispatcherInvoker.BeginInvokeOnUiThread(new Action(() => { FilesView?.Refresh(); }), DispatcherPriority.Normal);
      }

      DateTime currentTime = DateTime.Now;
      DateTime? updatedTime = taskItem.UpdatedTime;
      var delta = updatedTime != null
        ? (TimeSpan?) (currentTime - updatedTime.GetValueOrDefault())
        : null;
      TimeSpan dtTime = delta.GetValueOrDefault();
      // Once seeding has run longer than the configured StopSeedingMinutes, the task is handed
      // paused and the seeding clock is reset. When UpdatedTime is null, the
      // elapsed time counts as zero.
      if (dtTime.TotalMinutes > GlobalConfig.Connection.Config.StopSeedingMinutes) {
        taskItem.UpdatedTime = DateTime.Now;
        SwitchDownloadState(taskItem);
      }
    }

    /// <summary>
    /// 添加一个BT链接下载任务
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BrowseTorrentFile(object a) {
      // The argument is used only if it is a string naming an existing file; otherwise a
      // multi-select torrent file dialog is shown, and nothing is added if it is cancelled.
      string file = a as string;
      if (file == null || !File.Exists(file)) {
        var ofd = new OpenFileDialog();
        ofd.Filter = Resources.TorrentFileFilter;
        ofd.Multiselect = true;
        bool? showDialog = ofd.ShowDialog();
        if (showDialog.GetValueOrDefault(false)) {
          AddTorrentFiles(ofd.FileNames);
        }

        return;
      }

      AddTorrentFiles(new[] { file });
    }

    /// <summary>
    /// 添加一批BT链接下载任务
    /// </summary>
    /// <param name="a"></param>
    /// <param name="initAction"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private TaskItem[] AddTorrentFiles(string[] a, Action<AddBtWindowViewModel> initAction = null) {
      // Files that the engine's CheckValid rejects are dropped before the dialog model is built.
      a = a.Where(downloadEngine.CheckValid).ToArray();
      AddBtWindowViewModel vm;
      try {
        vm = new AddBtWindowViewModel(a, downloadEngine);
      }
      catch (Exception ex) {
        // When a caller supplies initAction, it drives the model without a window, so a failure is
        // only logged and no message box is shown.
        if (initAction == null) {
          EventBaseExtension.Invoke(new MessageBoxEvent(Resources.Error, Resources.BtTaskOpenFailedMsg, MessageBoxButton.OK), null);
        }

        Logger.Warning(ex);
        return new TaskItem[0];
      }

      if (initAction != null) {
        initAction(vm);
      }
      else {
        new AddBtWindow(vm).ShowDialogEx();
      }

      Logger.Info($"ShowDialogEx:{vm.DialogResult}");
      if (vm.DialogResult == AddBtWindowDialogResult.Cancel) {
        return new TaskItem[0];
      }

      // Files left unchecked in the dialog become the ignore list; for example, unchecked indices
      // 1 and 4 give "1|4", and an all-checked list gives an empty string.
      int[] selectIds = (from p in vm.Files where !p.IsChecked select p.FileIndex).ToArray();
      string allSet = string.Join("|", selectIds);
      Logger.Info(@"设定文件：" + allSet);
      var retTasks = new List<TaskItem>();
      foreach (string file in Enumerable.Reverse(a)) {
        Logger.Info(@"添加下载文件：" + file);
        string s = downloadEngine.GetIdentify(file);
        // The torrent is copied, overwriting any earlier copy, to a file named after its identity
        // in this folder, and StartTasks rebuilds downloaders from that same path.
        string s1 = Path.Combine(dataDirectory, (string)GetIndexedValue(7734));
        Directory.CreateDirectory(s1);
        string torrentFilePath = Path.Combine(s1, s + ".torrent");
        File.Copy(file, torrentFilePath, true);
        TaskItem taskItem = null;
        // A new identity gets a new downloader and TaskItem; a known one keeps its entry, reuses
        // or recreates its downloader, applies the new ignore list and is marked as not deleted.
        if (!taskDictionary.ContainsKey(s)) {
          Logger.Info($"创建新下载任务：{s}");
          IDownloader m_client = downloadEngine.CreateDownloader(torrentFilePath, vm.SavePath,
                                                                 new Dictionary<string, string> {
                                                                   [SettingKeys.IGNORE] = allSet
                                                                 }).GetAwaiter().GetResult();
          taskItem = new TaskItem(m_client) {
            Id = s,
            Title = m_client.Title,
            TotalBytes = m_client.TotalLength,
            SavePath = m_client.LocalPath,
            Ignore = allSet,
            CreatedTime = DateTime.Now,
            Files = m_client.GetFiles(),
            EnableAcceleration = vm.EnableAcceleration
          };
        } else {
          Logger.Info($"存在旧下载任务：{s}，更新信息");
          taskItem = taskDictionary[s];
          taskItem.Downloader = taskItem.Downloader ?? downloadEngine.CreateDownloader(torrentFilePath, vm.SavePath,
                                                                                       new Dictionary<string, string> {
                                                                                         [SettingKeys.IGNORE] =
                                                                                           allSet
                                                                                       }).GetAwaiter().GetResult();
          taskItem.Downloader.SetIgnoredFiles(selectIds);
          taskItem.Files = taskItem.Downloader.GetFiles();
          taskItem.Ignore = allSet;
          taskItem.EnableAcceleration = vm.EnableAcceleration;
          taskItem.IsDeleted = false;
        }

        // The task list is saved after each file, so earlier files stay recorded even if a later
        // one throws.
        taskDictionary[s] = taskItem;
        SaveTasks();
        var copyFile = Path.Combine(taskItem.ContainingFolder, s + ".torrent");
        // A second copy goes to the task's folder only when configured and when the source is not
        // already that file; failures are silently ignored.
        if (!file.Equals(copyFile) && GlobalConfig.Connection.Config.CopyTorrentToFolder) {
          try {
            Directory.CreateDirectory(taskItem.ContainingFolder);
            File.Copy(file, copyFile, true);
          }
          catch {
            /* ignored */
          }
        }

        Logger.Info("复制下载完成");
        retTasks.Add(taskItem);
      }

      RefreshTaskCollection();
      StartTasks(Enumerable.Reverse(retTasks).ToArray());
      // Streaming uses Single, so it expects exactly one added task, and restarts it before taking
      // a streamer for the first checked video file.
      if (vm.DialogResult == AddBtWindowDialogResult.StreamVideo) {
        var idr = retTasks.Single();
        StartTasks(idr);
        var file = vm.Files.FirstOrDefault(p => p.IsChecked && p.IsVideo);
        if (file != null) {
          IStreamer streamer = idr.Downloader.GetStreamer(file.FileIndex);
          EventHub.Enqueue("StopDownloadingTask", streamer);
        }
      }

      return retTasks.ToArray();
    }

    /// <summary>
    /// 添加磁力链下载
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddMagnetLink(object a) {
      var vm = new AddMagnetWindowViewModel(a as string);
      var addMagnet = new AddMagnetWindow(vm);
      var showDialog = addMagnet.ShowDialogEx();
      // On confirmation, each parsed magnet's torrent file path goes through AddTorrentFiles, so
      // the BT add dialog follows the magnet dialog.
      if (showDialog.GetValueOrDefault(false)) {
        AddTorrentFiles(vm.MagnetParseResults.Select(p => p.TorrentFilePath).ToArray());
      }
    }

    /// <summary>
    /// 实际启动任务/恢复任务的函数
    /// </summary>
    /// <param name="task"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void StartTasks(params TaskItem[] task) {
      // isRefreshing stays set while tasks are being changed here. If an exception is thrown, it
      // is cleared all the same.
      isRefreshing = true;
      try {
      // Null entries are removed; when nothing remains, or null was passed, every task marked
      // IsSelected is started instead.
      task = task?.Where(t => t != null).ToArray();
      task = task ?? new TaskItem[0];
      if (!task.Any()) {
        task = (from p in taskDictionary.Values
                where p.IsSelected
                select p).ToArray();
      }

      foreach (var taskItem in task) {
        // A task loaded without a downloader is recreated from the torrent copy stored by
        // AddTorrentFiles, using its saved path and ignore list.
        if (taskItem.Downloader == null) {
          string fileName = Path.Combine(dataDirectory, (string)GetIndexedValue(7734), $"{taskItem.Id}.torrent");
          taskItem.Downloader = downloadEngine.CreateDownloader(
                                                                fileName,
                                                                taskItem.SavePath,
                                                                new Dictionary<string, string> {
                                                                  [SettingKeys.IGNORE] = taskItem.Ignore
                                                                }).GetAwaiter().GetResult();
        }

        // Refreshing first gives current DownloadState and Progress values for the limit check
        // below.
        RefreshSingleTaskStatus(taskItem, false);
        if (taskItem.DownloadState != DownloadState.Downloading &&
            taskItem.DownloadState != DownloadState.Metadata &&
            taskItem.Progress < 1d) {
          Logger.Info($"启动任务：{taskItem.Id}（{taskItem.DownloadState}）");
          // An unfinished task that is not already running is parked as Stopped when the limit is
          // reached; RefreshSingleTaskStatus keeps Stopped even when the downloader reports Error
          // or Paused.
          if (DownloadingTaskCount >= GlobalConfig.Connection.Config.MaxDownloadTaskCount) {
            taskItem.DownloadState = DownloadState.Stopped;
            Logger.Info("已达到最大下载任务数，任务进入等待");
            continue;
          }
        }

        taskItem.IsDeleted = false;
        // Before starting a downloader that is not running, the ignore list is cleared and then
        // reapplied from the stored "1|4"-style string; a malformed entry makes int.Parse throw.
        if (taskItem.Downloader.State != DownloadState.Downloading) {
          taskItem.Downloader.SetIgnoredFiles(null);
          if (!string.IsNullOrWhiteSpace(taskItem.Ignore)) {
            string[] strings = taskItem.Ignore.Split('|');
            int[] selectIds = strings.Select(int.Parse).ToArray();
            if (selectIds.Length != 0) {
              taskItem.Downloader.SetIgnoredFiles(selectIds);
            }
          }
        }

        // The downloader is started with a callback that loads the task's file list.
        taskItem.Downloader.Start(() => LoadFileListAsync(taskItem));
        RefreshSingleTaskStatus(taskItem, false);
      }
      }
      finally {
        isRefreshing = false;
      }
    }
  }
}
