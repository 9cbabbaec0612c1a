/*
 * Copies a set of local video files into per-video folder trees, using either an Android layout or
 * a UWP layout, with metadata files and comment XML alongside each video. The constructor turns
 * the given paths into FileInfo objects and fills the target folder from a history text file,
 * which the folder-browse handler rewrites. The start handler resolves the target (the typed
 * folder, or a removable drive's tv.danmaku.bili download folder) and checks free space. Then, one
 * file at a time, it writes template-based metadata, saves comments loaded through the injected
 * LoadManager, and copies the video while reporting percent progress to the UI.
 */
using FirstFloor.ModernUI.Windows.Controls;
using PeldeRen.Client.Properties;
using Torlatro.DmEngine;
using Torlatro.Injection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using Zensatec.ClientModel;

namespace PeldeRen.Client.AppWindow.BilibiliMobile
{
    /// <summary>
    /// Interaction logic for BilibiliExportWindow.xaml
    /// </summary>
    public partial class BilibiliExportWindow
    {
        /// <summary>
        /// Both comment-export methods call this, so it must be assigned before an export starts.
        /// </summary>
        [Inject]
        public ILoadManager LoadManager { get; set; }

        /// <summary>
        /// Built once in the constructor; its order is the processing order and sets the progress
        /// bar scale.
        /// </summary>
        private readonly List<FileInfo> mFileList;
        /// <summary>
        /// Holds the last folder picked in the browse dialog; the constructor reads it and
        /// ChangeFolderButton_Click writes it.
        /// </summary>
        private string mHistoryPath;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BilibiliExportWindow(IEnumerable<string> files)
        {
            // Resolved against the process working directory, so the history file moves if the app
            // starts from elsewhere.
            mHistoryPath = $@"{Environment.CurrentDirectory}{Path.DirectorySeparatorChar}PreferenceWindow.BilibiliExportWindow.txt";
            mFileList = files.Select(f => new FileInfo(f)).ToList();
            InitializeComponent();
            {
                // The title text from XAML serves as a format string, so its placeholder receives
                // the file count, e.g. 3.
                TitleTextBlock.Text = string.Format(TitleTextBlock.Text, mFileList.Count);
                var history = File.Exists(mHistoryPath) ? File.ReadAllText(mHistoryPath) : null;
                // A missing, empty or whitespace-only history file falls back to the fixed default
                // folder.
                FolderPathTextBox.Text =
                    string.IsNullOrWhiteSpace(history)
                        ? @"D:\Downloads\"
                        : history;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void StartButton_Click(object sender, RoutedEventArgs e)
        {
            var path = FolderPathTextBox.Text;
            // In SD mode the text box path is replaced entirely by the detected drive's folder.
            if (SdRadioButton.IsChecked == true)
            {
                //搜索SD卡的Android文件夹
                var driveInfos = DriveInfo.GetDrives();
                // Only removable drives that are ready are probed, and the first one holding
                // Android/data/tv.danmaku.bili wins.
                var sdDrive = driveInfos
                    .Where(d => d.DriveType == DriveType.Removable && d.IsReady)
                    .FirstOrDefault(d => Directory.Exists(Path.Combine(d.RootDirectory.ToString(), @"Android", @"data", @"tv.danmaku.bili")));
                if (sdDrive == null)
                {
                    ModernDialog.ShowMessage(Properties.Resources.BilibiliExportWindow_StartButton_Click_无法搜索到存储卡中的哔哩哔哩动画目录, Properties.Resources.BilibiliExportWindow_StartButton_Click_MesTitle, MessageBoxButton.OK);
                    return;
                }
                // The download subfolder may not exist yet; the CreateDirectory call below makes
                // it.
                path = Path.Combine(sdDrive.RootDirectory.ToString(), @"Android", @"data", @"tv.danmaku.bili", @"download");
            }
            try
            {
                // Creates the target if absent; an empty, invalid or unreachable path, or one that
                // may not be created, stops the export before any file is written.
                Directory.CreateDirectory(path);
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is NotSupportedException || ex is UnauthorizedAccessException)
            {
                ModernDialog.ShowMessage(Properties.Resources.BilibiliExportWindow_StartButton_Click_下载目录不存在请选择一个有效的目录, Properties.Resources.BilibiliExportWindow_StartButton_Click_MesTitle, MessageBoxButton.OK);
                return;
            }

            // The drive comes from the path's first character, e.g. "D" from D:\Downloads\.
            var driveInfo = new DriveInfo(path[0].ToString());

            // Total source bytes minus free bytes; e.g. 5 GiB of videos with 3 GiB free leaves 2
            // GiB, shown as 2048.00 MB.
            var neededSpace = mFileList.Sum(f => f.Length) - driveInfo.AvailableFreeSpace;
            if (neededSpace > 0)
            {
                ModernDialog.ShowMessage(
                    Properties.Resources.BilibiliExportWindow_StartButton_Click_目标文件夹所在的磁盘剩余空间不足 + Environment.NewLine
                    + Properties.Resources.BilibiliExportWindow_StartButton_Click_尚需 +
                    (neededSpace / 1024d / 1024d).ToString("F2") + Properties.Resources.ProgressDialog_DoWork_MB, Properties.Resources.BilibiliExportWindow_StartButton_Click_MesTitle, MessageBoxButton.OK);
                return;
            }
            // Each file gets 100 units, so with 3 files the maximum is 300.
            CopyProgressBar.Maximum = mFileList.Count * 100;
            CopyProgressBar.Value = 0;
            ProgressPanel.Visibility = Visibility.Visible;
            // Disabling Start keeps a second click from starting another export while this async
            // loop runs.
            StartButton.IsEnabled = false;
            var random = new Random(Environment.TickCount);
            for (var index = 0; index < mFileList.Count; index++)
            {
                var file = mFileList[index];
                // A per-iteration copy, because the queued progress callbacks can run after the
                // shared loop variable has moved on.
                var fileIndex = index;
                InformationTextBlock.Text = Properties.Resources.正在处理 + file.Name;

                // The upper bound is exclusive, so ids fall in 9111222..9999887; the id names the
                // video's folder and files.
                var vid = random.Next(9111222, 9999888);
                string videoPath;
                if (FolderRadioButtonAndroid.IsChecked == true)
                {
                    // Metadata is written first because it creates the vid/1 and vid/1/video
                    // folders that the comment XML and the video copy write into.
                    await WriteAndroidInfoFiles(path, vid, file.Length, file.Name);
                    await ExportAndroidDanmakuAsync(path, vid, file);
                    videoPath = Path.Combine(path, vid.ToString(), "1", "video", "video.mp4");
                }
                else
                {
                    // The .json entry write creates vid/1, which the XML and the .mp4 below need.
                    await WriteUwpInfoFiles(path, vid, file.Length, file.Name);
                    await ExportUwpDanmakuAsync(path, vid, file);
                    videoPath = Path.Combine(path, vid.ToString(), "1", vid + ".mp4");
                }

                // Progress reaches the UI thread through BeginInvoke, so updates are queued
                // without blocking the copy.
                await CopyVideoAsync(videoPath, vid, file, i => CopyProgressBar.Dispatcher.BeginInvoke(new Action(() =>
                {
                    InformationTextBlock.Text = Properties.Resources.AcplayTcpPlayer_SyncTyping_1 + ": " + i + "% : " +
                                                file.Name;
                    // For example, the second file (fileIndex 1) at 40% sets the bar to 140.
                    CopyProgressBar.Value = fileIndex * 100 + i;
                })));
            }
            ModernDialog.ShowMessage(Properties.Resources.BilibiliExportWindow_StartButton_Click_导出完成 + "：" + path, Properties.Resources.BilibiliExportWindow_StartButton_Click_MesTitle, MessageBoxButton.OK);
            ProgressPanel.Visibility = Visibility.Collapsed;
            StartButton.IsEnabled = true;
        }

        /// <summary>
        /// Runs on the thread pool and fills the vid, byte length and name placeholders in the
        /// entry template; index.json is written unchanged from its template.
        /// </summary>
        private Task WriteAndroidInfoFiles(string folder, int vid, long length, string name)
        {
            return Task.Run(() =>
            {
                string content = Properties.Resources.BilibiliReplayFileTemplate;
                content = content.Replace("<VID.Android>", vid.ToString());
                content = content.Replace("<FILELENGTH.Android>", length.ToString());
                content = content.Replace("<FILENAME.Android>", name);
                var entryPath = Path.Combine(folder, vid.ToString(), "1", "entry.json");
                Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
                File.WriteAllText(entryPath, content);

                var indexPath = Path.Combine(folder, vid.ToString(), "1", "video", "index.json");
                Directory.CreateDirectory(Path.GetDirectoryName(indexPath));
                File.WriteAllText(indexPath, Properties.Resources.BilibiliAndroidIndexTemplate);
            });
        }

        /// <summary>
        /// Fills the same three placeholders in two templates; the .info file sits at the vid level
        /// and the .json under vid/1.
        /// </summary>
        private Task WriteUwpInfoFiles(string folder, int vid, long length, string name)
        {
            return Task.Run(() =>
            {
                string content = Properties.Resources.BilibiliUwpInfoTemplate;
                content = content.Replace("<VID.Android>", vid.ToString());
                content = content.Replace("<FILELENGTH.Android>", length.ToString());
                content = content.Replace("<FILENAME.Android>", name);
                var infoPath = Path.Combine(folder, vid.ToString(), vid + ".info");
                Directory.CreateDirectory(Path.GetDirectoryName(infoPath));
                File.WriteAllText(infoPath, content);

                string entry = Properties.Resources.BilibiliUwpEntryTemplate;
                entry = entry.Replace("<VID.Android>", vid.ToString());
                entry = entry.Replace("<FILELENGTH.Android>", length.ToString());
                entry = entry.Replace("<FILENAME.Android>", name);
                var entryPath = Path.Combine(folder, vid.ToString(), "1", vid + ".json");
                Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
                File.WriteAllText(entryPath, entry);
            });
        }

        /// <summary>
        /// Loads the comments for the source file and writes them as danmaku.xml, passing 0 where
        /// the UWP export passes the vid.
        /// </summary>
        private async Task ExportAndroidDanmakuAsync(string folder, int vid, FileInfo file)
        {
            var comments =
                 await LoadManager.LoadCommentsAsync(file.FullName, new MatchContext(), true);

            string outXml = Path.Combine(folder, vid.ToString(), "1", "danmaku.xml");
            await DanmakuXmlExport.DanmakuXmlWriter.SaveAsync(comments, outXml, 0);
        }

        /// <summary>
        /// Same loading as the Android export, but the file is named after the vid and the vid is
        /// passed to the writer.
        /// </summary>
        private async Task ExportUwpDanmakuAsync(string folder, int vid, FileInfo file)
        {
            var comments =
                   await LoadManager.LoadCommentsAsync(file.FullName, new MatchContext(), true);

            string outXml = Path.Combine(folder, vid.ToString(), "1", vid + ".xml");
            await DanmakuXmlExport.DanmakuXmlWriter.SaveAsync(comments, outXml, vid);
        }

        private async Task CopyVideoAsync(string videoPath, int vid, FileInfo file, Action<int> updateProgress)
        {
            // FileMode.Create truncates any existing file at the target path.
            using (FileStream outStream = new FileStream(videoPath, FileMode.Create))
            using (FileStream readStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
            {
                long copied = 0;

                // 2 MiB per read, so a 3 MiB file reports 66% and then 100%.
                var buffer = new byte[2 * 1024 * 1024];
                while (true)
                {
                    var r = await readStream.ReadAsync(buffer, 0, buffer.Length);
                    // A zero-length source returns 0 on the first read, so the percent division by
                    // its length is never reached.
                    if (r <= 0)
                        break;

                    await outStream.WriteAsync(buffer, 0, r);
                    copied += r;
                    // Long arithmetic keeps copied*100 from overflowing on large files before the
                    // result is narrowed to int.
                    updateProgress((int)(copied * 100 / file.Length));
                }
                buffer = null;
            }
        }

        /// <summary>
        /// The dialog opens at the current text; Cancel leaves both the text box and the history
        /// file untouched.
        /// </summary>
        private void ChangeFolderButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog
            {
                SelectedPath = FolderPathTextBox.Text
            };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;
            FolderPathTextBox.Text = dialog.SelectedPath;
            // Only a confirmed choice is stored, overwriting the previous history.
            File.WriteAllText(mHistoryPath, dialog.SelectedPath);
        }

        /// <summary>
        /// Shows fixed notice lines grouped in pairs separated by blank lines.
        /// </summary>
        private void NoticeButton_Click(object sender, RoutedEventArgs e)
        {
            var newLine = Environment.NewLine;
            ModernDialog.ShowMessage(
                "Notice 1" + newLine + "Notice 2" + newLine + newLine +
                "Notice 3" + newLine + "Notice 4" + newLine + newLine +
                "Notice 5" + newLine + "Notice 6" + newLine + newLine +
                "Notice 7" + newLine + "Notice 8",
                "Notice", MessageBoxButton.OK);
        }
    }
}
