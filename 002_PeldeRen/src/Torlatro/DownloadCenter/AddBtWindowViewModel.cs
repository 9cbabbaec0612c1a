/*
 * Builds the state behind the window that adds BitTorrent tasks. The constructor loads every given
 * torrent through the download engine, flattens their files into one checkable list, and starts
 * background work: an acceleration status lookup per info hash, and a fire-and-forget upload of
 * each torrent file's bytes. When the user streams a video, saves the torrent, opens an external
 * tool or creates a remote task, the view model sets DialogResult and then calls CloseAction,
 * which the owner must assign first. Validate is the shared gate that checks and persists the save
 * path before a task proceeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Download;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace Torlatro.DownloadCenter
{
    public class AddBtWindowViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Filled in by the injection base class; read by the acceleration checks and Validate for
        /// the login state.
        /// </summary>
        [Inject]
        public IUserManager UserManager { get; set; }
        [Inject]
        public IAutoDownloadManager AutoDownloadManager { get; set; }
        /// <summary>
        /// The paths exactly as passed in; single-torrent actions use the only element, so these
        /// are only reachable when there is exactly one path.
        /// </summary>
        private readonly string[] torrentFilePaths;
        /// <summary>
        /// Only the torrents the engine could load; paths that returned null are dropped here but
        /// still appear in torrentFilePaths.
        /// </summary>
        private readonly List<TorrentInfo> torrents;
        public AddBtWindowViewModel(IEnumerable<string> torrentFilePaths, IDownloadEngine engine)
        {
            isCheckAll = true;
            this.torrentFilePaths = torrentFilePaths.ToArray();
            SingleTorrentMode = this.torrentFilePaths.Length == 1;
            // Streaming needs all three at once: one torrent, engine support, and the stream-mode
            // setting as it stood when the window opened.
            EnabledStreamVideo = SingleTorrentMode && engine.SupportStream && GlobalConfig.Connection.Config.EnableStreamMode;
            torrents = this.torrentFilePaths.Select(engine.LoadTorrent).
                Where(ti => ti != null).ToList();
            // Every path failed to load, so the window cannot be built; callers must catch this
            // exception.
            if (!torrents.Any())
            {
                throw new Exception("无法打开任务");
            }
            if (SingleTorrentMode)
            {
                TaskName = torrents.Single().Name;
            }
            else
            {
                // With three torrents named A, B and C, this yields a count prefix followed by
                // "A;B;C".
                TaskName = $"{torrents.Count} 个任务: {string.Join(";", torrents.Select(t => t.Name))}";
            }
            // Files from all torrents are merged into one list. FileIndex keeps each file's index
            // from its own torrent, so in multi-torrent mode equal indexes can repeat.
            Files = new ObservableCollection<BtFile>(torrents.SelectMany(t => t.TorrentFiles).Select(v =>
            {
                var file = new BtFile();
                file.FilePath = v.FilePathName;
                file.FileIndex = v.FileIndex;
                file.FileName = v.FilePathName;
                // Extension without the dot, lower-cased: "Movie.MKV" gives "mkv", and a file with
                // no extension gives an empty string. IsCheckVideo compares against this form.
                file.FileType = Path.GetExtension(v.FilePathName).ToLowerInvariant().TrimStart('.');
                // Only a single torrent lets the user untick files; with several, every file stays
                // checked and is downloaded whole.
                file.IsCheckable = SingleTorrentMode;
                file.IsChecked = true;
                file.FileSize = v.FileSize;
                return file;
            }));
            ChangeSavePathCommand = new RelayCommand(a =>
            {
                var dialog = new FolderBrowserDialog
                {
                    Description = "选择文件下载地址",
                    SelectedPath = SavePath
                };
                // Cancelling leaves both SavePath and the stored setting untouched.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                    return;
                SavePath = dialog.SelectedPath;
                // A chosen folder is saved to configuration at once, so it becomes the default for
                // the next window even if this one is cancelled.
                GlobalConfig.Connection.Config.DownloadSaveDirectory = SavePath;
                GlobalConfig.Connection.Save();
            });
            // The initial path comes from the same setting the commands write back to.
            SavePath = GlobalConfig.Connection.Config.DownloadSaveDirectory;
            StreamVideoCommand = new RelayCommand(async a =>
            {
                if (!EnabledStreamVideo)
                    return;
                // Validate shows its own message on failure, so returning here needs no further
                // feedback.
                var running = await Validate();
                if (!running)
                    return;
                // Keeps only files whose extension is in BtFile.CanPlayExtensions; the ticked
                // state of files does not matter.
                var fileCollection = Files.Where(BtFileTypeVideoFilter).ToList();
                if (fileCollection.Count <= 0)
                {
                    await EventBaseExtension.Invoke(new MessageBoxEvent("不支持该流派视频类型", "消息", MessageBoxButton.OK));
                    return;
                }
                var btFile = fileCollection.First();
                // With one playable file it is used directly; with more, the user picks one in a
                // modal dialog.
                if (fileCollection.Count > 1)
                {
                    var msgBox = new ModernDialog();
                    msgBox.Title = "选择播放视频";
                    var ctrl = new ChooseFileToPlayControl(fileCollection, () =>
                    {
                        // The control calls this when a choice is made, so ShowDialogEx reports
                        // true only for a real pick.
                        msgBox.DialogResult = true;
                        msgBox.Close();
                    });
                    msgBox.Content = ctrl;
                    // A null result from closing the dialog counts as cancelled.
                    if ((msgBox.ShowDialogEx() ?? false) != true)
                        return;
                    btFile = (BtFile)ctrl.SelectedFile;
                }
                // Only the chosen file stays checked, so the streamed task downloads that file
                // alone.
                foreach (var fileItem in Files)
                {
                    fileItem.IsChecked = false;
                }
                btFile.IsChecked = true;
                DialogResult = AddBtWindowDialogResult.StreamVideo;
                // Runs only while both flags are off; setting and saving the guide flag stops the
                // notice from showing again.
                if (!GlobalConfig.Guide.Config.StreamMode && !GlobalConfig.Connection.Config.EnableStreamMode)
                {
                    GlobalConfig.Guide.Config.StreamMode = true;
                    GlobalConfig.Guide.Save();
                    await EventBaseExtension.Invoke(new MessageBoxEvent("已为您启用播放模式设置。\n您可以在“设置->下载配置”中随时调整本项设置", "提示", MessageBoxButton.OK));
                }
                CloseAction();

            });
            SaveTorrentFileCommand = new RelayCommand(SaveTorrentFile);
            LoadAccelerationStatus(torrents.Select(t => t.InfoHash));
            // One client from the shared factory serves all of the uploads below.
            var client = HttpClientFactory.Default.GetHttpClient();
           
            foreach (var f in this.torrentFilePaths)
            {
                // The upload is not awaited; the constructor returns while it runs.
                // File.ReadAllBytes runs synchronously here, so an unreadable file throws from the
                // constructor.
                client.PostAsync("http://tracker.example/api/ios/cachedtorrent",
                    new StringContent(Convert.ToBase64String(File.ReadAllBytes(f)))).ContinueWith(t =>
                {
                    try
                    {
                        // Reading Result rethrows a failed request as an exception, which the
                        // catch below logs; neither outcome reaches the user.
                        if (!t.Result.IsSuccessStatusCode)
                        {
                            Torlatro.Log.Logger.Info("Failed to post torrent.");
                        }
                    }
                    catch (Exception e)
                    {
                        Torlatro.Log.Logger.Debug(e, "Failed to post torrent", nameof(AddBtWindowViewModel), 117);
                    }
                });
            }
        }

        private void SaveTorrentFile(object a)
        {
            // Only one source file exists to copy in single-torrent mode.
            if (!SingleTorrentMode)
                return;
            var dialog = new SaveFileDialog
            {
                Title = "选择保存位置",
                AddExtension = true,
                Filter = "BT 种子文件|*.torrent"
            };
            if (dialog.ShowDialog() == true)
            {
                // Copies the original torrent file and overwrites any file already at the chosen
                // name.
                File.Copy(torrentFilePaths.Single(), dialog.FileName, true);
            }
        }

        /// <summary>
        /// Called from the constructor without await, so IsLoadingAcceleration lets the view show
        /// progress until every hash is checked.
        /// </summary>
        private async Task LoadAccelerationStatus(IEnumerable<string> hashes)
        {
            try
            {
                IsLoadingAcceleration = true;
                foreach (var hash in hashes)
                {
                    try
                    {
                        var client = HttpClientFactory.Default.GetHttpClient();
                        string shootState = await client.GetStringAsync(@"http://tracker.example/api/ios/status?hash=" + hash);
                        // The first hash whose response equals this literal marks acceleration
                        // available and ends the loop, so one match among many torrents is enough.
                        if (shootState == "Punch")
                        {
                            IsAccelerationAvailable = true;
                            // Pre-ticks acceleration only for a logged-in user with auto-enter
                            // enabled; this writes the backing field path through the setter,
                            // which never prompts when given false.
                            IsAccelerationChecked = UserManager.Status.LoginStatus == LoginStatus.LoggedIn && GlobalConfig.Connection.Config.AutoEnterAcceleration;
                            break;
                        }
                        else
                        {
                            // A non-matching response resets both flags, so the last hash checked
                            // decides the result when none match.
                            IsAccelerationAvailable = false;
                            IsAccelerationChecked = false;
                        }
                    }catch(Exception e)
                    {
                        // A failed lookup is logged and the loop goes on to the next hash, leaving
                        // the flags as the previous hash set them.
                        Log.Logger.Warning(e, "Error when detect acacceleration.", nameof(AddBtWindowViewModel), 167);
                    }
                }
            }finally
            {
                // In finally so the loading flag clears even if something outside the per-hash
                // catch throws.
                IsLoadingAcceleration = false;
            }
        }
        public void OpenExternalTool()
        {
            if(!SingleTorrentMode)
                return;
            try
            {
                // Starting the torrent path hands it to whichever program the shell associates
                // with the file type.
                Process.Start(torrentFilePaths.Single());
                // Closes as Cancel because the external program, not this window, takes over the
                // download.
                DialogResult = AddBtWindowDialogResult.Cancel;
                CloseAction();

            }catch(Exception e)
            {
                // The window stays open on failure so the user can pick another action.
                EventBaseExtension.Invoke(new MessageBoxEvent($"无法打开您的默认磁力软件\n如果您的系统中已有相应程序，可能因为系统配置问题导致传统，请检查您的系统设置。\n{e.Message}", "软件启动失败", MessageBoxButton.OK));
            }
        }
        /// <summary>
        /// Hands the single torrent to the remote download integration chosen in configuration, and
        /// closes the window only if that succeeds.
        /// </summary>
        public async Task CreateRemoteTask()
        {
            if (!SingleTorrentMode)
                return;
            try
            {
                // IsBusy stays true for the whole remote call; the outer finally clears it even
                // when an exception other than RemoteTaskFailedException escapes.
                IsBusy = true;
                try
                {
                    var task = AutoDownloadManager.AddRemoteTask(torrentFilePaths.Single(), GlobalConfig.Connection.Config.DefaultRemoteDownloadIntegration);
                    await task;
                    DialogResult = AddBtWindowDialogResult.Cancel;
                    CloseAction();
                }catch(RemoteTaskFailedException e)
                {
                    // Each failure reason has its own message; the window stays open so the user
                    // can retry.
                    switch (e.Reason)
                    {
                        case AutoDownloadFailedReason.ServerError:
                            await EventBaseExtension.Invoke(new MessageBoxEvent("无法连接至迅雷离线下载服务器\n该原因可能是由于路由器防火墙配置问题或远程设备网络波动导致，请重试", "任务创建失败", MessageBoxButton.OK));
                            break;
                        case AutoDownloadFailedReason.UnsupportFormat:
                            await EventBaseExtension.Invoke(new MessageBoxEvent("该种子暂不支持迅雷离线下载", "任务创建失败", MessageBoxButton.OK));
                            break;
                        case AutoDownloadFailedReason.InvalidTorrentFile:
                            await EventBaseExtension.Invoke(new MessageBoxEvent("无法打开该种子文件，请检查", "任务创建失败", MessageBoxButton.OK));
                            break;
                        default:
                            await EventBaseExtension.Invoke(new MessageBoxEvent("未知原因导致失败，请重试", "任务创建失败", MessageBoxButton.OK));
                            break;
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        private bool BtFileTypeVideoFilter(BtFile a)
        {
            // The extension keeps its dot and case, for example ".MP4", and is compared
            // case-insensitively against CanPlayExtensions.
            var ext = Path.GetExtension(a.FilePath);
            var fileTypes = BtFile.CanPlayExtensions;
            return fileTypes.Contains(ext, StringComparer.CurrentCultureIgnoreCase);
        }
        private string taskName;

        public string TaskName
        {
            get => taskName;
            set
            {
                taskName = value;
                OnPropertyChanged(nameof(TaskName));
            }
        }
        private ObservableCollection<BtFile> files;

        public ObservableCollection<BtFile> Files
        {
            get => files;
            set
            {
                files = value;
                OnPropertyChanged("Files");
            }
        }
        private string savePath;

        public string SavePath
        {
            get => savePath;
            set
            {
                savePath = value;
                OnPropertyChanged(nameof(SavePath));
            }
        }
        private bool isCheckAll;

        /// <summary>
        /// Setting true re-checks every file; setting false only stores the flag and leaves each
        /// file's state alone.
        /// </summary>
        public bool IsCheckAll
        {
            get => isCheckAll;
            set
            {
                isCheckAll = value;
                OnPropertyChanged(nameof(IsCheckAll));
                if (isCheckAll)
                {
                    foreach (var i in Files)
                    {
                        i.IsChecked = value;
                    }
                }
            }
        }
        private bool isCheckClear;

        /// <summary>
        /// Setting true unchecks every file; false changes only the flag.
        /// </summary>
        public bool IsCheckClear
        {
            get => isCheckClear;
            set
            {
                isCheckClear = value;
                OnPropertyChanged(nameof(IsCheckClear));
                if (isCheckClear)
                {
                    foreach (var file in Files)
                        file.IsChecked = false;
                }
            }
        }
        private bool isCheckVideo;
        public bool IsCheckVideo
        {
            get => isCheckVideo;
            set
            {
                isCheckVideo = value;
                OnPropertyChanged(nameof(IsCheckVideo));
                if (isCheckVideo)
                {
                    // Matched against BtFile.FileType, which is stored lower-case without a dot,
                    // so "Clip.MP4" matches "mp4".
                    string[] fileTypes =
                    {
                        "avi", "mp4", "flv", "wmv", "ogm"
                    };
                    // The predicate always returns false, so Any visits every file and sets each
                    // one: video types become checked and everything else unchecked.
                    Files.Any(f =>
                    {
                        f.IsChecked = fileTypes.Contains(f.FileType);
                        return false;
                    });
                }
            }
        }

        private bool isAccelerationAvailable;

        public bool IsAccelerationAvailable
        {
            get => isAccelerationAvailable;
            set
            {
                isAccelerationAvailable = value;
                OnPropertyChanged(nameof(IsAccelerationAvailable));
            }
        }
        private bool isAccelerationChecked;

        public bool IsAccelerationChecked
        {
            get => isAccelerationChecked;
            set
            {
                // Turning acceleration on requires login; when logged out a notice is shown and
                // the value stays false.
                if (value)
                {

                    if (UserManager.Status.LoginStatus == LoginStatus.LoggedIn)
                    {
                        isAccelerationChecked = true;
                    }
                    else
                    {
                        EventBaseExtension.Invoke(new MessageBoxEvent("未登录无法启用高速模式\n请登录后重试", "提示", MessageBoxButton.OK));
                        isAccelerationChecked = false;
                    }
                }
                else
                    isAccelerationChecked = value;
                // Raised in every case, so a bound checkbox the user ticked while logged out snaps
                // back to unchecked.
                OnPropertyChanged(nameof(IsAccelerationChecked));
            }
        }
        private bool isLoadingAcceleration;

        public bool IsLoadingAcceleration
        {
            get => isLoadingAcceleration;
            set
            {
                isLoadingAcceleration = value;
                OnPropertyChanged(nameof(IsLoadingAcceleration));
            }
        }
        private bool isBusy;

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// This and the plain properties below raise no PropertyChanged, so later changes will not
        /// reach the view through bindings.
        /// </summary>
        private bool singleTorrentMode;

        public bool SingleTorrentMode
        {
            get => singleTorrentMode;
            set => singleTorrentMode = value;
        }
        private bool enabledStreamVideo;

        public bool EnabledStreamVideo
        {
            get => enabledStreamVideo;
            set => enabledStreamVideo = value;
        }
        /// <summary>
        /// Set only by Validate, from availability and the user's choice, once the other checks
        /// pass.
        /// </summary>
        private bool enableAcceleration;

        public bool EnableAcceleration
        {
            get => enableAcceleration;
            set => enableAcceleration = value;
        }
        private ICommand changeSavePathCommand;

        public ICommand ChangeSavePathCommand
        {
            get => changeSavePathCommand;
            set => changeSavePathCommand = value;
        }
        private ICommand streamVideoCommand;

        public ICommand StreamVideoCommand
        {
            get => streamVideoCommand;
            set => streamVideoCommand = value;
        }
        private ICommand saveTorrentFileCommand;

        public ICommand SaveTorrentFileCommand
        {
            get => saveTorrentFileCommand;
            set => saveTorrentFileCommand = value;
        }
        /// <summary>
        /// Invoked without a null check by the streaming, external-tool and remote-task paths, so
        /// the owner must assign it before any of them run.
        /// </summary>
        private Action closeAction;

        public Action CloseAction
        {
            get => closeAction;
            set => closeAction = value;
        }
        /// <summary>
        /// Tells the owner how the window ended: StreamVideo when a file was chosen for playback,
        /// Cancel when another path took over.
        /// </summary>
        private AddBtWindowDialogResult dialogResult;

        public AddBtWindowDialogResult DialogResult
        {
            get => dialogResult;
            set => dialogResult = value;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, each showing its own message; the
        /// save path is persisted only after all of them pass.
        /// </summary>
        public async Task<bool> Validate()
        {
            if (string.IsNullOrWhiteSpace(SavePath))
            {
                await EventBaseExtension.Invoke(new MessageBoxEvent("请选择下载保存路径", "错误",
                        MessageBoxButton.OK));
                return false;
            }
            // Only absolute paths pass: "D:\Movies" becomes a file URI and is accepted, while a
            // relative "Movies" is rejected.
            if (!Uri.TryCreate(SavePath, UriKind.Absolute, out Uri uri))
            {
                await EventBaseExtension.Invoke(new MessageBoxEvent("下载保存路径无效，请重新选择", "错误",
                        MessageBoxButton.OK));
                return false;
            }
            // Blocks only when an ed2k torrent meets available acceleration and no logged-in user;
            // without acceleration such torrents pass.
            if (torrents.Any(t => t.Publisher == "ed2k hash") && IsAccelerationAvailable &&
                UserManager.Status.LoginStatus != LoginStatus.LoggedIn)
            {
                await EventBaseExtension.Invoke(new MessageBoxEvent("使用ed2k协议进行下载，必须登录后方可使用", "提示",
                        MessageBoxButton.OK));
                return false;
            }
            Zensatec.Configuration.GlobalConfig.Connection.Config.DownloadSaveDirectory = this.SavePath;
            Zensatec.Configuration.GlobalConfig.Connection.Save();
            // Acceleration is used only if it is both available and ticked, fixed at this point
            // for whoever reads EnableAcceleration next.
            EnableAcceleration = IsAccelerationAvailable && IsAccelerationChecked;
            return true;
        }
    }
}
