/*
 * Keeps a video library in step with the files on disk in the background: it adds, refreshes and
 * removes VideoFile entries, matches them to episodes through MatchManager, and reads duration and
 * thumbnails with a video parser. Start runs the full pass (folder scan and de-duplication only
 * when ProcessFile is set, then matching, then thumbnails, then a save), while StartFiles runs the
 * same per-file steps for a given list of paths. Both run on the thread pool and raise
 * WorkerFinished from a finally block. The Process flags gate each stage and are read during the
 * run, so they must be set before starting. Progress text goes to the optional IProgress, and
 * changes are announced through VideoAdded, VideoDeleted and VideoPropertyChanged.
 */
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Player;
using Zensatec.Player.VideoParser;
using Torlatro.DownloadCenter;
using Torlatro.Injection;
using Torlatro.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LibraryScanner
{
    internal class BackgroundLibraryWorker : GeneralInjected, ILibraryBackgroundWorker
    {
        [Inject]
        public ILibraryManager LibraryManager { get; private set; }

        [Inject]
        public IMatchManager MatchManager { get; set; }

        [Inject]
        public IContext Context { get; set; }
        /// <summary>
        /// Paths excluded from matching and thumbnail work. Holds what the download center's
        /// DownloadingFilePaths returned at construction, or an empty list when no download center
        /// object is available, in which case no file is excluded.
        /// </summary>
        private readonly List<string> downloadingFilePaths;
        private readonly IProgress<string> progress;

        public BackgroundLibraryWorker(IProgress<string> progress = null)
        {
            // Defaults turn on scanning, matching with cache preference and thumbnails.
            // ProcessMatchForceRefresh keeps its default of false, so already matched or recently
            // tried entries are skipped.
            this.ProcessFile = true;
            this.ProcessMatch = true;
            this.ProcessMatchPreferCache = true;
            this.ProcessThumbnail = true;
            this.progress = progress;
            DownloadCenterViewModel downloadCenter = base.InjectionContext.GetObjectWithoutCreate<DownloadCenterViewModel>();
            // The null check covers GetObjectWithoutCreate returning no download center; the
            // worker then runs with nothing excluded.
            this.downloadingFilePaths = ((downloadCenter != null) ? downloadCenter.DownloadingFilePaths : new List<string>(0));
        }

        /// <summary>
        /// Returns the worker's own list rather than a copy, so changes a caller makes to it affect
        /// the exclusion checks in MatchVideoAsync and UpdateVideoInfoAsync.
        /// </summary>
        public List<string> GetDownloadingFilePaths()
        {
            return this.downloadingFilePaths;
        }

        public bool ProcessFile { get; set; }
        public bool ProcessMatch { get; set; }
        /// <summary>
        /// Passed as the last argument to MatchManager.GetMatches.
        /// </summary>
        public bool ProcessMatchPreferCache { get; set; }
        /// <summary>
        /// When true, MatchVideoAsync skips both the already-matched check and the one-hour retry
        /// limit.
        /// </summary>
        public bool ProcessMatchForceRefresh { get; set; }
        public bool ProcessThumbnail { get; set; }

        public event EventHandler WorkerFinished;
        public event EventHandler<VideoUpdatedEventArgs> VideoAdded;
        public event EventHandler<VideoUpdatedEventArgs> VideoDeleted;
        public event EventHandler<VideoUpdatedEventArgs> VideoPropertyChanged;

        /// <summary>
        /// This runs on the thread pool without being awaited, so WorkerFinished is the only
        /// completion signal. An exception is logged and the event is still raised.
        /// </summary>
        public void Start()
        {
            Task.Run(() => this.RunWorkerAsync());
        }

        /// <summary>
        /// Only files for which ScanFileAsync returns true are looked up, matched and parsed.
        /// Unlike the full pass, this does not reset IsScanned or remove entries whose files are
        /// gone.
        /// </summary>
        public void StartFiles(string[] filePaths)
        {
            Task.Run(async () =>
            {
                try
                {
                    foreach (string file in filePaths)
                    {
                        if (await this.ScanFileAsync(file))
                        {
                            VideoFile videoFile = await this.LibraryManager.FindVideoFileByPath(file);
                            if (videoFile != null)
                            {
                                await this.MatchVideoAsync(videoFile);
                                // A parser is fetched from InjectionContext.Default for each file,
                                // whereas GenerateThumbnailsAsync reuses one parser for every
                                // entry.
                                IVideoParser videoParser = InjectionContext.Default.GetObject<IVideoParser>();
                                await this.UpdateVideoInfoAsync(videoFile, videoParser);
                            }
                        }
                    }
                    // Save is reached only if the loop finishes; an exception escaping
                    // MatchVideoAsync, for example from long.Parse, skips the save and the
                    // remaining files.
                    await this.LibraryManager.Save();
                }
                catch (Exception ex)
                {
                    Logger.Warning(ex, "媒体库处理失败：", "LibraryListModel.cs", 97);
                }
                finally
                {
                    this.WorkerFinished?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// Scanning comes first so that new entries take part in matching and thumbnail work in the
        /// same run. With ProcessFile off, the existing entries are only matched and parsed.
        /// </summary>
        private async Task ProcessLibraryAsync()
        {
            if (this.ProcessFile)
            {
                await this.ScanFoldersAsync();
                await this.RemoveDuplicatesAsync();
            }
            await this.ProcessVideosAsync();
            await this.GenerateThumbnailsAsync();
            await this.LibraryManager.Save();
        }

        private async Task ScanFoldersAsync()
        {
            Logger.Info(Resources2.StringResources.GetString(85900));
            // The flags are reset before the pass, so it starts with every entry unscanned, also
            // those that StartFiles scanned. Without this reset, stale entries would survive it.
            foreach (VideoFile videoFile in this.LibraryManager.VideoFiles)
            {
                videoFile.IsScanned = false;
            }
            // Standalone entries lie outside the library folders, so their paths are added
            // explicitly; otherwise they would stay unscanned and be removed at the end of this
            // pass.
            List<string> files = (from vf in this.LibraryManager.VideoFiles
                                  where vf.IsStandalone
                                  select vf.Path).ToList();
            foreach (string folder in this.LibraryManager.LibraryFolders.Where(Directory.Exists))
            {
                Logger.Info(Resources2.StringResources.GetString(85980) + folder);
                // MoveNext is called inside the try block so that an exception during enumeration
                // is logged at debug level instead of ending the scan of this folder and of all
                // later folders.
                using (IEnumerator<string> enumerator = Directory.EnumerateFiles(folder, Resources2.StringResources.GetString(86016), SearchOption.AllDirectories).GetEnumerator())
                {
                    while (true)
                    {
                        try
                        {
                            if (!enumerator.MoveNext())
                            {
                                break;
                            }
                            files.Add(enumerator.Current);
                        }
                        catch (Exception ex)
                        {
                            Logger.Debug(ex, Resources2.StringResources.GetString(86026), "LibraryListModel.cs", 119);
                        }
                    }
                }
            }
            // Removes case-insensitive repeats, so a path found both as a standalone entry and in
            // a folder, such as "C:\A\x.mkv" and "c:\a\X.MKV", is scanned once.
            files = files.Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
            foreach (string file in files)
            {
                await this.ScanFileAsync(file);
            }
            this.ReportProgress(Resources2.StringResources.GetString(86274));
            // An entry still unscanned here was rejected or failed in ScanFileAsync, or was not
            // reached at all, for example because its library folder no longer exists on disk. All
            // such entries are removed, and then one VideoDeleted is raised for each.
            VideoFile[] unscannedFiles = this.LibraryManager.VideoFiles.Where(videoFile => !videoFile.IsScanned).ToArray();
            if (unscannedFiles.Any())
            {
                await this.LibraryManager.RemoveVideoFilesByEntities(unscannedFiles);
                foreach (VideoFile videoFile in unscannedFiles)
                {
                    this.VideoDeleted?.Invoke(this, new VideoUpdatedEventArgs(videoFile));
                    Logger.Info(string.Format(Resources2.StringResources.GetString(86290), videoFile));
                }
            }
        }

        /// <summary>
        /// Returns true only when the path passes every filter and an entry exists for it
        /// afterwards. Blank, missing or unsupported paths, and paths that start with any ignored
        /// prefix, return false. These checks are plain prefix tests, so an ignored prefix "D:\Vid"
        /// also rejects "D:\Videos\a.mkv".
        /// </summary>
        private async Task<bool> ScanFileAsync(string file)
        {
            if (string.IsNullOrWhiteSpace(file))
            {
                return false;
            }
            if (!File.Exists(file))
            {
                return false;
            }
            if (!this.LibraryManager.IsFileSupported(file))
            {
                return false;
            }
            foreach (string ignoredFile in GlobalConfig.Library.Config.IgnoredFiles ?? new string[0])
            {
                if (file.StartsWith(ignoredFile, StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }
            }
            // File access is held back while Context.IsPlaying is true, polling every five
            // seconds. This loop has no upper bound on how long it waits.
            while (this.Context.IsPlaying)
            {
                this.ReportProgress("等待文件写入 ");
                await Task.Delay(TimeSpan.FromSeconds(5.0));
            }
            Logger.Info("开始读取文件信息: " + file);
            try
            {
                FileInfo fileInfo = new FileInfo(file);
                VideoFile videoFile2 = await this.LibraryManager.FindVideoFileByPath(file);
                // A size change counts as new content. Example: if the entry records 100 bytes and
                // the file now has 120, the old entry is removed and VideoDeleted is raised, and
                // the null assignment below makes the next branch add a fresh entry.
                if (videoFile2 != null && videoFile2.Size != fileInfo.Length)
                {
                    this.ReportProgress("文件内容被更新 " + videoFile2.Name);
                    await this.LibraryManager.RemoveVideoFilesByPath(new string[]
                    {
                        videoFile2.Path
                    });
                    this.VideoDeleted?.Invoke(this, new VideoUpdatedEventArgs(videoFile2));
                    Logger.Info("文件内容有更新: " + file);
                    videoFile2 = null;
                }
                if (videoFile2 == null)
                {
                    videoFile2 = await this.LibraryManager.AddVideoFile(file);
                    this.ReportProgress(Resources2.StringResources.GetString(86456) + videoFile2.Name);
                    this.VideoAdded?.Invoke(this, new VideoUpdatedEventArgs(videoFile2));
                    Logger.Info("新文件: " + file);
                }
                else if (videoFile2.IsStandalone)
                {
                    this.VideoAdded?.Invoke(this, new VideoUpdatedEventArgs(videoFile2));
                    Logger.Info("文件状态被重置: " + file);
                }
                videoFile2.IsScanned = true;
                // A standalone entry stops being standalone once its path starts with any library
                // folder (invariant culture, case ignored). This code only ever clears the flag
                // and never sets it.
                if (videoFile2.IsStandalone)
                {
                    videoFile2.IsStandalone = !this.LibraryManager.LibraryFolders.Any((string folder) => videoFile2.Path.StartsWith(folder, StringComparison.InvariantCultureIgnoreCase));
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "文件添加失败: ", "LibraryListModel.cs", 206);
                return false;
            }
            return true;
        }

        private async Task RemoveDuplicatesAsync()
        {
            // Groups entries by their exact path using the default string comparison, so paths
            // that differ only in case are not treated as duplicates here.
            var list = (from videoFile in this.LibraryManager.VideoFiles
                        group videoFile by videoFile.Path into fileGroup
                        let grouped = new
                        {
                            fileGroup.Key,
                            VideoFiles = fileGroup.ToArray()
                        }
                        where grouped.VideoFiles.Length > 1
                        select grouped).ToList();
            if (list.Any())
            {
                List<VideoFile> standaloneDuplicate = new List<VideoFile>();
                foreach (var grouped in list)
                {
                    // The first entry of each group is kept. Example: three entries with the same
                    // path lead to two removals.
                    standaloneDuplicate.AddRange(grouped.VideoFiles.Skip(1));
                }
                await this.LibraryManager.RemoveVideoFilesByEntities(standaloneDuplicate.ToArray());
                foreach (VideoFile vf2 in standaloneDuplicate)
                {
                    this.VideoDeleted?.Invoke(this, new VideoUpdatedEventArgs(vf2));
                }
            }
        }

        private async Task ProcessVideosAsync()
        {
            if (this.ProcessMatch)
            {
                this.ReportProgress(Resources2.StringResources.GetString(86538));
                foreach (VideoFile videoFile in this.LibraryManager.VideoFiles)
                {
                    await this.MatchVideoAsync(videoFile);
                }
                await this.LibraryManager.Save();
            }
        }

        /// <summary>
        /// Skips entries whose path is in the download list. Unless a force refresh is set, it also
        /// skips entries that already have both ids and entries tried less than an hour ago.
        /// Example: a LastMatch 30 minutes old is skipped, while one 2 hours old is tried again.
        /// </summary>
        private async Task MatchVideoAsync(VideoFile videoFile)
        {
            if (!this.ProcessMatch)
            {
                return;
            }
            if (this.GetDownloadingFilePaths().Contains(videoFile.Path, StringComparer.CurrentCultureIgnoreCase))
            {
                Logger.Info("匹配任务被排除 " + videoFile.Path);
                return;
            }
            if (!this.ProcessMatchForceRefresh)
            {
                if (videoFile.AnimeId > 0 && videoFile.EpisodeId > 0L)
                {
                    return;
                }
                if (DateTime.Now - videoFile.LastMatch < TimeSpan.FromHours(1.0))
                {
                    return;
                }
            }
            string noting = Path.GetFileName(videoFile.Path);
            this.ReportProgress("读取信息: " + noting);
            Logger.Info("准备开始匹配: " + videoFile.Hash + Resources2.StringResources.GetString(27776) + noting);
            List<MatchResult> matches;
            try
            {
                matches = await this.MatchManager.GetMatches(new FileInformation
                {
                    FilePath = videoFile.Path,
                    FileSize = videoFile.Size,
                    Hash = videoFile.Hash,
                    VideoLength = (videoFile.Duration ?? 0)
                }, true, true, ServiceForceMatchMode.All, this.ProcessMatchPreferCache);
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "匹配时不可恢复的错误: ", "LibraryListModel.cs", 304);
                // A failed lookup is treated like no result, so LastMatch is still stamped below
                // and the entry waits an hour before another try.
                matches = new List<MatchResult>(0);
            }
            videoFile.LastMatch = DateTime.Now;
            // Only a single, unambiguous result is applied; zero or several results leave the
            // match fields unchanged.
            if (matches.Count == 1)
            {
                MatchResult match = matches[0];
                // History is cleared only when the entry already had an episode and the new one
                // differs. Example: stored 1001 and matched "1002" give true, while a stored 0
                // gives false.
                bool removeAllHistory = videoFile.EpisodeId != 0L && match.EpisodeId != videoFile.EpisodeId.ToString();
                videoFile.AnimeId = NetworkQueries.AddressLookup.GetAnimeId(long.Parse(match.EpisodeId));
                videoFile.AnimeTitle = match.AnimeTitle;
                videoFile.EpisodeId = long.Parse(match.EpisodeId);
                videoFile.EpisodeTitle = match.EpisodeTitle;
                await this.MatchManager.AddOrUpdateMatch(match, new FileInformation
                {
                    FilePath = videoFile.Path,
                    FileSize = videoFile.Size,
                    Hash = videoFile.Hash,
                    VideoLength = (videoFile.Duration ?? 0)
                }, removeAllHistory);
                this.VideoPropertyChanged?.Invoke(this, new VideoUpdatedEventArgs(videoFile));
                Logger.Info(string.Format("匹配成功 EpisodeId：{0} 动画：{1} File:{2} Name:{3} ", new object[]
                {
                    videoFile.EpisodeId,
                    videoFile.AnimeTitle,
                    videoFile.Hash,
                    videoFile.Path
                }));
            }
        }

        /// <summary>
        /// Runs only when ProcessThumbnail is set; UpdateVideoInfoAsync checks the flag as well, so
        /// it also applies to StartFiles.
        /// </summary>
        private async Task GenerateThumbnailsAsync()
        {
            if (this.ProcessThumbnail)
            {
                this.ReportProgress("更新缓存");
                IVideoParser temporaryVideoParser = InjectionContext.Default.GetObject<IVideoParser>();
                foreach (VideoFile video in this.LibraryManager.VideoFiles)
                {
                    await this.UpdateVideoInfoAsync(video, temporaryVideoParser);
                }
                await this.LibraryManager.Save();
            }
        }

        private async Task UpdateVideoInfoAsync(VideoFile videoFile, IVideoParser videoParser)
        {
            if (!this.ProcessThumbnail)
            {
                return;
            }
            if (this.GetDownloadingFilePaths().Contains(videoFile.Path, StringComparer.CurrentCultureIgnoreCase))
            {
                Logger.Info("匹配任务被排除 " + videoFile.Path);
                return;
            }
            string fileName = Path.GetFileName(videoFile.Path);
            this.ReportProgress(Resources2.StringResources.GetString(86922) + fileName);
            while (this.Context.IsPlaying)
            {
                this.ReportProgress("等待文件写入 ");
                await Task.Delay(TimeSpan.FromSeconds(5.0));
            }
            // Parsing is needed when the duration is unknown or not positive, even if the
            // thumbnail needs no update.
            bool enableThumbnail = videoFile.Duration == null || videoFile.Duration <= 0;
            bool updateThumbnail = true;
            string thumbnailPath = Path.Combine(this.LibraryManager.ThumbnailCacheFolder, videoFile.Hash + "_1.jpg");
            FileInfo thumbnailInfo = new FileInfo(thumbnailPath);
            // A cached thumbnail of at least 2500 bytes is kept. A smaller one is kept only if it
            // was made less than five days ago. Example: a 1800-byte image made 2 days ago is
            // kept, and one made 6 days ago is regenerated.
            if (thumbnailInfo.Exists && thumbnailInfo.Length >= 2500L)
            {
                updateThumbnail = false;
            }
            else if (thumbnailInfo.Exists && videoFile.LastThumbnail != null)
            {
                if (DateTime.Now - videoFile.LastThumbnail.Value < TimeSpan.FromDays(5.0))
                {
                    updateThumbnail = false;
                }
            }
            try
            {
                if (enableThumbnail || updateThumbnail)
                {
                    // The image path is cleared and LastThumbnail stamped before parsing. A failed
                    // parse therefore leaves no image path and still starts the five-day wait.
                    videoFile.ImageFilePath = null;
                    videoFile.LastThumbnail = DateTime.Now;
                    // updateThumbnail is passed on, so a parse forced only by a missing duration
                    // does not request a new thumbnail.
                    VideoParseResult info = videoParser.ParseVideo(videoFile.Path, thumbnailPath, updateThumbnail);
                    // Duration is stored in whole seconds, for example 89.6 s becomes 90.
                    videoFile.Duration = (int)Math.Round(info.Duration.TotalSeconds);
                    videoFile.ImageFilePath = File.Exists(thumbnailPath) ? thumbnailPath : null;
                    this.VideoPropertyChanged?.Invoke(this, new VideoUpdatedEventArgs(videoFile));
                    Logger.Info("媒体文件信息读取成功：" + videoFile.Hash + Resources2.StringResources.GetString(27776) + fileName);
                }
                else
                {
                    // No parse is needed here, so the entry is linked to the cached image if it
                    // exists, without raising VideoPropertyChanged.
                    videoFile.ImageFilePath = File.Exists(thumbnailPath) ? thumbnailPath : null;
                }
            }
            catch (Exception ex2)
            {
                // Parse failures are logged and swallowed, so one bad file does not stop the loop
                // in GenerateThumbnailsAsync or in StartFiles.
                Logger.Warning(ex2, "媒体文件信息读取失败：", "LibraryListModel.cs", 405);
            }
        }

        private void ReportProgress(string message)
        {
            // With no IProgress given to the constructor, progress messages are discarded.
            this.progress?.Report(message);
        }

        private async Task RunWorkerAsync()
        {
            try
            {
                // Any exception from the pass is logged, and the remaining stages are skipped,
                // including the final save.
                await this.ProcessLibraryAsync();
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "媒体库处理失败：", "LibraryListModel.cs", 457);
            }
            finally
            {
                this.WorkerFinished?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
