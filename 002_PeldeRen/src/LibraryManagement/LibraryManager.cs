/*
 * Keeps an in-memory list of known video files, stores it as JSON in a cache file under the
 * working directory, and tracks changes to the configured library folders. Initialize must run
 * first: it loads the cache file (or starts empty when the file is missing or unreadable), gives
 * entries without an id a new one, attaches thumbnails found by content hash, subscribes to
 * library-setting saves and starts recursive file watchers. The watcher and settings callbacks
 * only raise the IsFileChanged flag and never touch the list. Upserts and removals change the list
 * under one static single-slot semaphore, then call Save, which takes the same semaphore to
 * snapshot the list and rewrite the file. Entries are keyed by an MD5 of at most the first 16 MiB
 * of the file, together with their path.
 */
using Zensatec.Cache.Accessor;
using Zensatec.Cache.Entity;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Zensatec.ClientModel.Cache;
using Zensatec.ClientModel;
using Torlatro.Log;
using Newtonsoft.Json;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using LibraryScanner;
using NetworkQueries;

namespace LibraryManagement
{
    /// <summary>
    /// Holds both the in-memory library list and the methods that persist it, so every change must
    /// go through the shared semaphore to keep it consistent with the file.
    /// </summary>
    class LibraryManager : GeneralInjected, ILibraryManager
    {
        [Inject]
        public IMatchCacheAccessor MatchCacheAccessor { get; set; }

        [Inject]
        public IFrameHelperManager FrameHelper { get; set; }

        /// <summary>
        /// Returns a fresh worker on every call. The progress reporter is optional and is passed
        /// through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ILibraryBackgroundWorker GetBackgroundWorker(IProgress<string> progress = null)
        {
            return new BackgroundLibraryWorker(progress);
        }

        #region Cache

        /// <summary>
        /// Configured once in the constructor and used for both reading and writing the cache file,
        /// so dates and null handling match in both directions.
        /// </summary>
        private readonly JsonSerializer serializer;

        /// <summary>
        /// One MD5 instance shared by all hash calls. ComputeFileHash locks on it because a single
        /// hash object cannot serve overlapping computations.
        /// </summary>
        private readonly MD5 hashAlgorithm;

        /// <summary>
        /// Static, so every instance reads and writes the same cache file.
        /// </summary>
        private static readonly string cacheFilePath;

        /// <summary>
        /// Set before the cache is loaded, so a second Initialize call returns early even when the
        /// first one failed to read the file.
        /// </summary>
        private bool isInitialized;

        private LibraryCacheEntity libraryCache;

        private LibraryCacheEntity LibraryCache
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get => this.libraryCache;
            [MethodImpl(MethodImplOptions.NoInlining)]set => this.libraryCache = value;
        }

        /// <summary>
        /// Copies the list before wrapping it, so later adds and removes do not show in the
        /// returned collection. The VideoFile objects themselves are still the shared ones.
        /// </summary>
        public ReadOnlyCollection<VideoFile> VideoFiles => this.LibraryCache.VideoFiles.ToList().AsReadOnly();

        #endregion

        #region Inialization

        /// <summary>
        /// Kept in a field so the watchers stay referenced after Initialize returns.
        /// </summary>
        private FileSystemWatcher[] watchers;

        /// <summary>
        /// Created with one slot in the static constructor. SemaphoreSlim is not reentrant, so no
        /// code may call Save while holding it, or it would wait on itself forever.
        /// </summary>
        private static readonly SemaphoreSlim libraryLock;

        /// <summary>
        /// Writes a copy of the list instead of the live list, so the JSON writer never enumerates
        /// a list that another caller is changing. The lock is held across the awaited write, which
        /// also keeps two saves from writing the file at the same time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task Save()
        {
            libraryLock.Wait();
            try
            {
                // A null cache or list is saved as an empty list, so the file is always a valid
                // entity.
                LibraryCacheEntity entity = new LibraryCacheEntity
                {
                    VideoFiles = (this.LibraryCache?.VideoFiles?.ToList() ?? new List<VideoFile>(0))
                };
                await Task.Run(() =>
                {
                    // FileMode.Create truncates an existing file, so an older and longer file
                    // leaves no trailing bytes behind.
                    using (FileStream stream = new FileStream(LibraryManager.cacheFilePath, FileMode.Create))
                    using (StreamWriter sw = new StreamWriter(stream))
                    using (JsonTextWriter writer = new JsonTextWriter(sw))
                    {
                        this.serializer.Serialize(writer, entity);
                    }
                });
            }
            finally
            {
                libraryLock.Release();
            }
        }

        public string[] LibraryFolders { get; private set; }

        public string ThumbnailCacheFolder { get; private set; }

        /// <summary>
        /// True only when the guide has marked the library as initialized and at least one library
        /// folder is configured.
        /// </summary>
        public bool IsInitializedBefore =>
            GlobalConfig.Guide.Config.LibraryInitialize
            && GlobalConfig.Library.Config.LibraryFolders != null
            && GlobalConfig.Library.Config.LibraryFolders.Length > 0;

        /// <summary>
        /// Runs its setup under the semaphore and calls Save only after releasing it, because Save
        /// takes the same semaphore.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task Initialize()
        {
            libraryLock.Wait();
            try
            {
                // An early return here goes through the finally block, so the semaphore is
                // released and the Save below is skipped.
                if (this.isInitialized)
                {
                    return;
                }
                this.isInitialized = true;

                if (File.Exists(cacheFilePath))
                {
                    try
                    {
                        // The file is parsed on a worker thread so a large cache does not block
                        // the caller.
                        await Task.Run(() => this.LoadCacheFile());
                    }
                    catch (Exception ex)
                    {
                        // A parse or read failure is logged and reported to the user, then the
                        // cache is cleared so the fallback below starts an empty library.
                        Logger.Warning(ex, "ffff", "Lib", 109);
                        await this.ReportUnreadableCache();
                        this.LibraryCache = null;
                    }
                }
                // A missing folder setting becomes an empty array, so the length checks in
                // OnLibrarySettingsSaved never see null.
                this.LibraryFolders = GlobalConfig.Library.Config.LibraryFolders ?? new string[0];
                GlobalConfig.Library.Saved += this.OnLibrarySettingsSaved;

                // Covers three cases: no cache file, a failed load, and a file whose JSON held
                // null or no list.
                this.LibraryCache = this.LibraryCache ?? new LibraryCacheEntity();
                var inst = this.LibraryCache;
                inst.VideoFiles = inst.VideoFiles ?? new List<VideoFile>();

                // Thumbnail cache
                this.ThumbnailCacheFolder = Path.Combine(Environment.CurrentDirectory, "VideoCache", "Thumbnail");

                Directory.CreateDirectory(this.ThumbnailCacheFolder);

                foreach (VideoFile item in this.LibraryCache.VideoFiles)
                {
                    // Older entries may have no id. An id given here is written back by the Save
                    // at the end of Initialize.
                    if (item.Id == Guid.Empty)
                    {
                        item.Id = Guid.NewGuid();
                    }

                    // Thumbnails are named after the content hash, so copies of one file at
                    // several paths share one image.
                    string fileName = Path.Combine(this.ThumbnailCacheFolder, item.Hash + ".jpg");

                    if (File.Exists(fileName))
                    {
                        item.ImageFilePath = fileName;
                    }
                }

                // Setup file watcher
                List<FileSystemWatcher> watcherList = new List<FileSystemWatcher>();
                foreach (string item in this.LibraryFolders)
                {
                    // Folders that no longer exist are skipped, and a watcher that cannot be
                    // created is logged and left out, so one bad folder does not stop the others.
                    if (Directory.Exists(item))
                    {
                        try
                        {
                            FileSystemWatcher watcher = new FileSystemWatcher(item);
                            watcher.IncludeSubdirectories = true;
                            watcherList.Add(watcher);
                        }
                        catch (Exception ex)
                        {
                            Logger.Warning(ex, "ffff", "Lib", 151);
                        }
                    }
                }
                this.watchers = watcherList.ToArray();
                // Changed, Created, Deleted and Renamed all go to one handler, which only raises a
                // flag.
                foreach (FileSystemWatcher item in this.watchers)
                {
                    item.Changed += this.OnLibraryFileChanged;
                    item.Created += this.OnLibraryFileChanged;
                    item.Deleted += this.OnLibraryFileChanged;
                    item.Renamed += this.OnLibraryFileChanged;
                    item.EnableRaisingEvents = true;
                }

                Trace.WriteLine("Start with video files:" + this.LibraryCache.VideoFiles.Count);
                Trace.WriteLine("Record libray folder:" + this.LibraryFolders.Length);
            }
            finally
            {
                libraryLock.Release();
            }

            // Persists the ids given and the defaults filled in above.
            await this.Save();
        }

        /// <summary>
        /// Kept apart from Initialize, so the message box (WPF) is reached only on this path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Task ReportUnreadableCache()
        {
            return new MessageBoxEvent("Configuration file is not accessable, new file will be used", "ffff", MessageBoxButton.OK).Invoke(null);
        }

        /// <summary>
        /// Replaces LibraryCache with whatever the JSON yields, which can be null. Initialize
        /// replaces a null result with an empty entity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadCacheFile()
        {
            using (FileStream stream = new FileStream(LibraryManager.cacheFilePath, FileMode.Open))
            using (StreamReader sr = new StreamReader(stream))
            using (JsonTextReader reader = new JsonTextReader(sr))
            {
                this.LibraryCache = this.serializer.Deserialize<LibraryCacheEntity>(reader);
            }
        }

        /// <summary>
        /// Deletions always count as a change because the file can no longer be inspected. Other
        /// events count only when the frame helper supports the file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLibraryFileChanged(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Deleted || this.FrameHelper.IsMediaFileSupported(e.FullPath))
            {
                Logger.Info(string.Format("A file is just been {0}, recording file:{1}", e.ChangeType, e.FullPath));
                this.IsFileChanged = true;
            }
        }

        /// <summary>
        /// Keeps LibraryFolders in step with the saved settings and raises IsFileChanged when the
        /// set of folders differs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLibrarySettingsSaved(object sender, ConfigurationRefreshedEventArgs<LibrarySettings> e)
        {
            var newLibFolders = e.RefreshedConfiguration.LibraryFolders ?? new string[0];

            // Counts are compared first, then both lists are sorted and compared ignoring case.
            // For example {"D:\a","C:\b"} and {"c:\B","d:\A"} count as equal, so no change is
            // flagged.
            if (this.LibraryFolders.Length != newLibFolders.Length)
            {
                Logger.Info($"Library folders changed, old:{this.LibraryFolders.Length}, new:{newLibFolders.Length}");
                this.IsFileChanged = true;
            }
            else if (!this.LibraryFolders.OrderBy(f => f).SequenceEqual(newLibFolders.OrderBy(f => f), StringComparer.CurrentCultureIgnoreCase))
            {
                Logger.Info("Library folders changed, old:" + string.Join(",", this.LibraryFolders) + "; new:" + string.Join(",", newLibFolders));
                this.IsFileChanged = true;
            }

            // Assigned even when nothing changed, so later comparisons start from the latest
            // settings.
            this.LibraryFolders = newLibFolders;
        }

        #endregion

        #region Utilities

        private bool isFileChanged;

        /// <summary>
        /// A flag that consumers read. Nothing in this class clears it.
        /// </summary>
        public bool IsFileChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get => this.isFileChanged;
            [MethodImpl(MethodImplOptions.NoInlining)]set => this.isFileChanged = value;
        }

        /// <summary>
        /// Entries with a blank hash or path are skipped. An entry matching both hash and path,
        /// ignoring case, is replaced in place; otherwise it is appended. One Save runs after all
        /// items.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task UpsertVideoFiles(params VideoFile[] videoFiles)
        {
            foreach (VideoFile item in videoFiles)
            {
                if (string.IsNullOrWhiteSpace(item.Hash) || string.IsNullOrWhiteSpace(item.Path))
                {
                    continue;
                }

                // The index is looked up under the lock, so no other writer can shift
                // entries between the lookup and the replace or add below.
                libraryLock.Wait();
                try
                {
                    // The hash and the path must both match, so the same content at two paths
                    // gives two entries.
                    int index = this.LibraryCache.VideoFiles.FindIndex(vf => vf.Hash.Equals(item.Hash, StringComparison.InvariantCultureIgnoreCase) && vf.Path.Equals(item.Path, StringComparison.CurrentCultureIgnoreCase));
                    if (index >= 0)
                    {
                        this.LibraryCache.VideoFiles[index] = item;
                    }
                    else
                    {
                        this.LibraryCache.VideoFiles.Add(item);
                    }
                }
                finally
                {
                    libraryLock.Release();
                }
            }
            // Called after the last release, because Save takes the same semaphore.
            await this.Save();
        }

        /// <summary>
        /// Returns the first entry whose hash matches ignoring case, or null when nothing matches
        /// or the cache is not loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<VideoFile> FindVideoFileByHash(string hash)
        {
            VideoFile file = this.LibraryCache?.VideoFiles?.Find(vf => vf.Hash.Equals(hash, StringComparison.InvariantCultureIgnoreCase));
            return file;
        }

        /// <summary>
        /// A string that is not a GUID returns null without searching.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<VideoFile> FindVideoFileById(string id)
        {
            if (Guid.TryParse(id, out Guid guid))
            {
                VideoFile file = this.LibraryCache?.VideoFiles?.Find(vf => vf.Id == guid);
                return file;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A file already known by path is returned as is, without hashing it again. Otherwise the
        /// file is hashed, described from its file info, enriched from the match cache and saved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<VideoFile> AddVideoFile(string filePath)
        {
            VideoFile existing = this.LibraryCache?.VideoFiles?.Find(f => f.Path.Equals(filePath, StringComparison.CurrentCultureIgnoreCase));
            if (existing != null)
            {
                return existing;
            }

            // FileInfo reads size and time from disk, so a missing file fails here or in
            // ComputeFileHash.
            var fi = new FileInfo(filePath);
            string hash = await this.ComputeFileHash(fi);

            VideoFile vf = new VideoFile
            {
                Id = Guid.NewGuid(),
                Hash = hash,
                Path = filePath,
                Name = Path.GetFileName(filePath),
                Created = fi.LastWriteTime,
                Rate = 0,
                LastPlay = null,
                Size = fi.Length,
                Duration = null,
                IsStandalone = true
            };

            string fileName = Path.Combine(this.ThumbnailCacheFolder, hash + ".jpg");
            // An empty string, not null, marks a missing thumbnail.
            vf.ImageFilePath = File.Exists(fileName) ? fileName : string.Empty;

            // When the match cache knows this hash, the episode and anime fields are filled from
            // it. Otherwise they stay unset.
            var match = await this.MatchCacheAccessor.FindMatchByHash(hash);
            if (match != null)
            {
                vf.EpisodeId = match.EID;
                vf.AnimeTitle = match.ATitle;
                vf.EpisodeTitle = match.ETitle;
                vf.AnimeId = AddressLookup.GetAnimeId(match.EID);
            }

            // Goes through the upsert, so this entry replaces any saved entry with the same hash
            // and path.
            await this.UpsertVideoFiles(vf);
            return vf;
        }

        /// <summary>
        /// A file with no extension is rejected. Ignored extensions are compared in the dotted form
        /// GetExtension returns. The allow list is checked without the dot and in lower case:
        /// "Movie.MKV" gives ".MKV", then "mkv", which is supported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsFileSupported(string filePath)
        {
            string fileExt = Path.GetExtension(filePath);
            if (string.IsNullOrWhiteSpace(fileExt)) return false;

            string[] ignoredExts = GlobalConfig.Library.Config.IgnoredExtensions;
            if (ignoredExts != null && ignoredExts.Length != 0
                && ignoredExts.Any(ext => ext.Equals(fileExt, StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            fileExt = fileExt.Trim('.');
            fileExt = fileExt.ToLowerInvariant();
            return supportedExtensions.Contains(fileExt);
        }

        /// <summary>
        /// Bare lower-case extensions without a dot, filled in the constructor.
        /// </summary>
        private readonly string[] supportedExtensions;

        /// <summary>
        /// Hashes at most the first 16 MiB (16777216 bytes). A 100 MB file and a 20 MB file that
        /// share their first 16 MiB get the same hash. The file opens with FileShare.ReadWrite so
        /// one that another process is writing can still be read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<string> ComputeFileHash(FileInfo fi)
        {
            byte[] buffer = new byte[Math.Min(fi.Length, 16777216L)];
            using (FileStream stream = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                await stream.ReadAsync(buffer, 0, buffer.Length);
            }

            byte[] hashedData;
            // Initialize resets the shared instance before each computation.
            lock (this.hashAlgorithm)
            {
                this.hashAlgorithm.Initialize();
                hashedData = this.hashAlgorithm.ComputeHash(buffer);
            }
            // MD5 gives 16 bytes, and each byte becomes two upper-case hex digits, so the result
            // is 32 characters.
            var sb = new StringBuilder(32);
            foreach (byte item in hashedData)
            {
                sb.AppendFormat("{0:X2}", item);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Removes every entry whose path matches any given path ignoring case, then saves once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task RemoveVideoFilesByPath(params string[] videoFilePaths)
        {
            libraryLock.Wait();
            try
            {
                this.LibraryCache.VideoFiles.RemoveAll(vf => videoFilePaths.Contains(vf.Path, StringComparer.CurrentCultureIgnoreCase));
            }
            finally
            {
                libraryLock.Release();
            }
            // Called after the release, because Save takes the semaphore.
            await this.Save();
        }

        /// <summary>
        /// Takes the semaphore separately for each item and saves once at the end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task RemoveVideoFilesByEntities(params VideoFile[] videoFiles)
        {
            foreach (var item in videoFiles)
            {
                libraryLock.Wait();
                try
                {
                    // Removes the first entry equal to the given object. Items not in the list are
                    // ignored.
                    this.LibraryCache.VideoFiles.Remove(item);
                }
                finally
                {
                    libraryLock.Release();
                }
            }

            await this.Save();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<VideoFile> FindVideoFileByPath(string file)
        {
            VideoFile vf = this.LibraryCache?.VideoFiles?.Find(f => f.Path.Equals(file, StringComparison.CurrentCultureIgnoreCase));
            return vf;
        }

        /// <summary>
        /// Returns the first entry with this episode id, or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<VideoFile> FindVideoFileByEpisodeId(long episodeId)
        {
            VideoFile vf = this.LibraryCache?.VideoFiles?.Find(f => f.EpisodeId == episodeId);
            return vf;
        }

        #endregion

        #region Library Setting Actions

        /// <summary>
        /// Updates every entry with this hash, so all paths holding the same content get the new
        /// match. The changes stay in memory until the next Save.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task UpdateMatch(string hash, MatchResult match)
        {
            List<VideoFile> videoFiles = this.LibraryCache.VideoFiles.Where(vf => vf.Hash.Equals(hash, StringComparison.InvariantCultureIgnoreCase)).ToList();
            foreach (var item in videoFiles)
            {
                // Parsed inside the loop, so a non-numeric episode id throws only when at least
                // one entry matches.
                long episodeId = long.Parse(match.EpisodeId);
                item.AnimeId = AddressLookup.GetAnimeId(episodeId);
                item.AnimeTitle = match.AnimeTitle;
                item.EpisodeId = episodeId;
                item.EpisodeTitle = match.EpisodeTitle;
            }
        }

        /// <summary>
        /// Stamps the local time on the entry found by path, ignoring case, then saves even when no
        /// entry matched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task AddLastPlay(string filePath)
        {
            VideoFile file = this.LibraryCache.VideoFiles.Find(f => f.Path.Equals(filePath, StringComparison.CurrentCultureIgnoreCase));
            if (file != null)
            {
                file.LastPlay = DateTime.Now;
            }
            await this.Save();
        }

        /// <summary>
        /// Changes only the configuration. It returns false for a folder that does not exist or for
        /// a folder nested inside a configured one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddLibraryFolder(string dirPath)
        {
            {
                if (!Directory.Exists(dirPath))
                {
                    return false;
                }

                List<string> folders = (GlobalConfig.Library.Config.LibraryFolders ?? new string[0]).ToList();
                // Rejects a path that starts with a configured folder unless both have the same
                // parent. With C:\Videos configured, C:\Videos\Anime (parent C:\Videos, not C:\)
                // is rejected, while C:\VideosNew (both parents C:\) is allowed.
                if (folders.Any(f => dirPath.StartsWith(f, StringComparison.CurrentCultureIgnoreCase)
                    && !string.Equals(Directory.GetParent(dirPath).FullName, Directory.GetParent(f).FullName, StringComparison.CurrentCultureIgnoreCase)))
                {
                    return false;
                }

                folders.Add(dirPath);
                GlobalConfig.Library.Config.LibraryFolders = folders.ToArray();
                GlobalConfig.Library.Save();
                return true;
            }
        }

        /// <summary>
        /// List.Remove uses ordinary string equality, so the path must match the stored entry
        /// exactly, including case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveLibraryFolder(string dirPath)
        {
            List<string> folders = (GlobalConfig.Library.Config.LibraryFolders ?? new string[0]).ToList();
            if (folders.Remove(dirPath))
            {
                GlobalConfig.Library.Config.LibraryFolders = folders.ToArray();
                GlobalConfig.Library.Save();
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion


        /// <summary>
        /// Sets up the per-instance hash object, the extension allow list and the serializer. The
        /// cache path and the semaphore come from the static constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LibraryManager()
        {
            // Store md5 crypto service
            this.hashAlgorithm = new MD5CryptoServiceProvider();

            this.supportedExtensions = new string[]
            {
                "3g2",
                "3gp",
                "asf",
                "asx",
                "avi",
                "divx",
                "flv",
                "mkv",
                "mov",
                "mp4",
                "mp4v",
                "mpeg",
                "mpg",
                "nsv",
                "ogm",
                "ogv",
                "rm",
                "rmvb",
                "swf"
            };

            // Null properties are left out of the file, and dates are written with their UTC
            // offset.
            JsonSerializer instance = new JsonSerializer
            {
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatString = "dd/MM/yyyy HH:mm:ss zzz"
            };

            this.serializer = instance;
        }

        /// <summary>
        /// Runs once per process, so all instances share one cache path and one semaphore.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LibraryManager()
        {
            LibraryManager.cacheFilePath = Path.Combine(Environment.CurrentDirectory, "VideoCache", "VideoCache.dat");
            libraryLock = new SemaphoreSlim(1, 1);
        }
    }
}
