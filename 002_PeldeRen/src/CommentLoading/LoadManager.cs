/*
 * Loads a video file, a stream address or the big-screen mode into a player kernel and gathers
 * comments for it, both from comment files next to the video and from the matched episode. The
 * episode's comments come from a local cache when it is preferred, large enough and fresh;
 * otherwise they are downloaded and then cached. LoadMediaFile, SaveAsync and
 * InitializeLocalPlayerAsync each start a struct that carries their arguments and awaiters through
 * a load, and they report progress through the Progress setter. The injected Context holds the
 * current kernel, address, file and match that these steps share, so a kernel must be assigned to
 * Context before any of the init or play helpers run. Many steps go through small static helpers
 * that take object arguments and cast them, so a wrong type fails there with InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Player;
using Zensatec.Download;

using Torlatro.DmEngine;
using Torlatro.Injection;
using FirstFloor.ModernUI;

namespace CommentLoading
{
    internal partial class LoadManager : GeneralInjected, ILoadManager
    {
        /// <summary>
        /// One match context per manager, created with it and never replaced.
        /// </summary>
        private readonly MatchContext matchContext = new MatchContext();

        /// <summary>
        /// Receives each progress value; it may be null, and the Progress setter then only stores
        /// the value.
        /// </summary>
        private Action<double> progressCallback;

        private double progress;

        /// <summary>
        /// The injected services are set by the injection framework after construction and stay
        /// null until then, so none of the methods below may run earlier.
        /// </summary>
        [Inject]
        public IContext Context { get; set; }

        [Inject]
        public IMatchManager MatchProvider { get; set; }

        [Inject]
        public ICommentManager CommentManager { get; set; }

        [Inject]
        public IThirdPartyManager ThirdPartyManager { get; set; }

        [Inject]
        public ICacheEntityManager CacheService { get; set; }

        [Inject]
        public IFilterManager FilterManager { get; set; }

        /// <summary>
        /// Every step of a load reports here; the loading window animates its bar to the value.
        /// </summary>
        private double Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                // The value is forwarded even when it equals the last one, so the listener sees
                // every report.
                progressCallback?.Invoke(value);
            }
        }

        /// <summary>
        /// Opens a file, a stream address or the big screen in a new player and loads its comments;
        /// false when the player could not be set up.
        /// </summary>
        public Task<bool> LoadMediaFile(string path, Action<string> status, Action<double> progress)
        {
            // The struct holds the arguments and Owner for the whole load; State -1 marks it as
            // not started, and Builder.Start runs it on the calling thread up to its first await
            // that has not completed, after which Builder.Task carries the final bool.
            DynamicCallSites stateMachine = default(DynamicCallSites);
            stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
            stateMachine.Owner = this;
            stateMachine.filePath = path;
            stateMachine.changeTextAction = status;
            stateMachine.changeProgressAction = progress;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// The hidden event lets the player save its state before the old kernel is stopped.
        /// </summary>
        private Task SaveAsync()
        {
            // Same start pattern as LoadMediaFile, with no arguments besides Owner and a Task
            // without a result.
            EventEnqueueStateMachine stateMachine = default(EventEnqueueStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// A local file plays in the kernel the video settings name.
        /// </summary>
        private Task<bool> InitializeLocalPlayerAsync()
        {
            // Same start pattern; the returned bool tells whether the kernel came up.
            KernelSetupStateMachine stateMachine = default(KernelSetupStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        private Task<bool> InitializePlayerAsync(bool preferV2)
        {
            // Only forwards preferV2; the choice it makes lives in InitiateParameters.
            return InitiateParameters(preferV2);
        }

        /// <summary>
        /// The big screen has no video: a clock kernel drives the comments. Ranks 2 and 3, for which
        /// the channel window announces the 15-minute limit, get the 15-minute trial clock.
        /// </summary>
        private async Task<bool> PrepareBigScreenAsync()
        {
            // The selected index from the channel list is the only input to the kernel choice:
            // index 2 gives TransparentTrail, index 0 or 5 gives Transparent.
            var rank = LiveChannelBindings.AppHost.GetSelectedIndex();
            Context.PlayerKernel = PlayerGenerator.GetPlayerKernel(rank == 2 || rank == 3 ? PlayerKernel.TransparentTrail : PlayerKernel.Transparent);
            // Task.Run keeps the kernel's Initialize off the calling thread; its bool is the
            // result of this method.
            return await Task.Run(() => TryInitializeNetworkKernel());
        }

        /// <summary>
        /// Drops repeats of the same comment; the first one stays.
        /// </summary>
        private async Task ProcessDanmakuAsync(List<DmItem> danmakuItems)
        {
            // Distinct compares by DmItem's own Equals and GetHashCode and keeps items in
            // first-seen order.
            var distinct = danmakuItems.Distinct().ToList();
            // The list is refilled in place rather than replaced, so every caller holding this
            // same list sees the items without repeats.
            danmakuItems.Clear();
            danmakuItems.AddRange(distinct);
        }

        /// <summary>
        /// A video streamed by the local video server is the file that server reads; the hash is
        /// the last segment of its address.
        /// </summary>
        private FileInformation GetFileInformation(Uri uri)
        {
            var file = new FileInformation();
            // The file path comes from the video server resolved through GetObject, not from the
            // address, so it is whatever that server currently reads.
            SetFilePath(file, GetServerFilePath(this.GetObject<IHttpVideoServer>()));
            // For an address whose path is /video/abc123/ the last segment is "abc123/", and
            // trimming slashes leaves "abc123" as the hash.
            SetFileHash(file, uri.Segments.Last().Trim('/'));
            return file;
        }

        /// <summary>
        /// Comment files beside the video whose names begin with the video's name.
        /// </summary>
        private async Task<List<DmItem>> LoadLocalComments(string videoFilePath)
        {
            // A blank path or one that does not exist yields an empty list, so a stream address
            // never reaches Directory.GetFiles.
            if (IsBlankString(videoFilePath) || !File.Exists(videoFilePath))
            {
                return new List<DmItem>(0);
            }
            // One context object is shared by every file load in the folder, and each load adds
            // its comments to the same commentsFromXml list.
            var directoryContext = new DirectoryLoadContext { Owner = this, videoFilePath = videoFilePath, commentsFromXml = new List<DmItem>() };
            // The matching files are all loaded together and this call waits for every one; if any
            // load throws, that exception comes out of the await.
            await Task.WhenAll(Directory.GetFiles(Path.GetDirectoryName(videoFilePath))
                .Where(directoryContext.MatchesVideoFile)
                .Select(directoryContext.LoadCommentsAsync));
            return directoryContext.commentsFromXml;
        }

        private bool IsRelatedFile(string fileInDir, string videoFilePath)
        {
            // The video itself is excluded by an exact, case-sensitive path compare; any other
            // file whose name without extension starts with the video's name counts. For video
            // ep01.mp4, the files ep01.xml, ep01.sc.xml (name ep01.sc) and ep010.xml all qualify.
            return !StringEquals(fileInDir, videoFilePath)
                && StringStartsWith(GetFileNameWithoutExt(fileInDir), GetFileNameWithoutExt(videoFilePath));
        }

        /// <summary>
        /// The episode's comments, from the comment cache while it is preferred, full and fresh.
        /// </summary>
        private async Task<List<DmItem>> GetMatchComments(MatchResult match)
        {
            // A null or empty match gives an empty list and skips both the cache and the download.
            if (match == null || match.IsEmptyMatch())
            {
                return new List<DmItem>(0);
            }
            // Only the first cache entry for the episode id is used; cache is null when there is
            // none.
            var cache = CacheService.CommentCacheManager.QueryCache(match.EpisodeId).FirstOrDefault();
            List<DmItem> comments;
            // All four checks must hold, in order: with a threshold of 500, a cache of 320
            // comments is passed over and the comments are downloaded even when it is fresh. The
            // expiry check runs last, so a timestamp is parsed only for a cache that passed the
            // other checks.
            if (GlobalConfig.Connection.Config.PreferCache && cache?.Comments != null
                && cache.Comments.Count >= GlobalConfig.Connection.Config.AcplayCommentThresholdCount
                && !IsCacheExpired(cache.LastEditTime))
            {
                // ToList gives the caller its own list, so removing items later does not shrink
                // the cached collection.
                comments = cache.Comments.ToList();
            }
            else
            {
                try
                {
                    comments = await CommentManager.GetComments(match.EpisodeId);
                    // Each successful download is written back under the episode id, so a later
                    // call can take the cache path.
                    CacheService.CommentCacheManager.AddCache(new CommentCacheEntity { Key = match.EpisodeId, Comments = comments });
                }
                catch (Exception e)
                {
                    // A failed download falls back to whatever the cache holds.
                    Torlatro.Log.Logger.Warning(e);
                    // With no cached entry, or one with no comments, the fallback is an empty
                    // list, so a failed download never throws out of this method.
                    comments = cache?.Comments?.ToList() ?? new List<DmItem>(0);
                }
            }
            // Every returned comment, cached or downloaded, is put into the default group before
            // it is handed on.
            comments.ForEach(c => c.Group = DmGroup.Default);
            return comments;
        }

        private static bool IsCacheExpired(string lastEditTime)
        {
            // The cache stamps its entries in this form.
            return IsBlankString(lastEditTime)
                || GetTimeDifference(GetCurrentTime(), ParseDateExact(lastEditTime, "yyyy-MM-dd HH:mm:ss", GetCurrentCulture())).TotalDays
                    > GlobalConfig.Connection.Config.CacheExpireDays;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenNetworkStream()
        {
            // The kernel and address are both read from Context when called, so
            // Context.PlayerKernel and CurrentUri must already be set.
            PlayNetworkStream(GetPlayerKernel(Context), GetCurrentUri(Context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenNetworkStreamRetry()
        {
            // Same call as OpenNetworkStream, reading Context again at call time.
            PlayNetworkStream(GetPlayerKernel(Context), GetCurrentUri(Context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenNetworkStreamFallback()
        {
            // Same call as OpenNetworkStream, reading Context again at call time.
            PlayNetworkStream(GetPlayerKernel(Context), GetCurrentUri(Context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadCurrentFile()
        {
            // Loads the path of Context's current file, so CurrentFile must be set before this
            // runs.
            PlayMediaFile(GetPlayerKernel(Context), GetFilePath(GetCurrentFile(Context)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryInitializeNetworkKernel()
        {
            // Returns the bool from the kernel's own Initialize; the kernel must already be
            // assigned to Context.
            return InitializeKernel(GetPlayerKernel(Context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryInitializeKernelPrimary()
        {
            return InitializeKernel(GetPlayerKernel(Context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryInitializeKernelSecondary()
        {
            return InitializeKernel(GetPlayerKernel(Context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowChooseMatchWindow(object viewModel)
        {
            // ShowDialogEx is expected to block until the window closes, and a view model of
            // another type fails the cast.
            new PeldeRen.Client.AppWindow.ChooseMatchWindow((PeldeRen.Client.AppWindow.ChooseMatchWindowViewModel)viewModel).ShowDialogEx();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUriQuery(object uri)
        {
            // Returns the query text of the address, including its leading question mark when
            // there is one.
            return ((Uri)uri).Query;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitString(object text, object separators, StringSplitOptions options)
        {
            // The separators must be passed as a char array; options decides whether empty entries
            // are kept.
            return ((string)text).Split((char[])separators, options);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultInjectionContext()
        {
            return InjectionContext.Default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveFromIndex(int index)
        {
            // Looks a text up by its numeric position in the resource table rather than by name.
            return Resources2.StringResources.GetString(index);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFileHash(object file, object hash)
        {
            ((FileInformation)file).Hash = (string)hash;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetServerFilePath(object server)
        {
            return ((IHttpVideoServer)server).FilePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFilePath(object file, object path)
        {
            ((FileInformation)file).FilePath = (string)path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Runtime.CompilerServices.AsyncTaskMethodBuilder CreateTaskBuilder()
        {
            return System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetThirdPartyProvider(object manager, object name, bool flag)
        {
            // Hands the name and flag straight to the third-party manager; the provider returned
            // is whatever it gives for that name.
            return ((IThirdPartyManager)manager).GetProvider((string)name, flag);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileNameWithoutExt(object path)
        {
            return Path.GetFileNameWithoutExtension((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MatchRegex(object input, object pattern)
        {
            // Returns a Match object even when nothing matches; IsGroupSuccessful tells whether it
            // did.
            return Regex.Match((string)input, (string)pattern);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsGroupSuccessful(object group)
        {
            return ((Group)group).Success;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCaptureValue(object capture)
        {
            return ((Capture)capture).Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object text, object other)
        {
            // A null first argument throws NullReferenceException; the compare is ordinal and
            // case-sensitive.
            return ((string)text).Equals((string)other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringStartsWith(object text, object prefix)
        {
            // StartsWith with a string uses the current culture's comparison rules.
            return ((string)text).StartsWith((string)prefix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsBlankString(object text)
        {
            // Null, empty and whitespace-only text all count as blank.
            return string.IsNullOrWhiteSpace((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentCulture()
        {
            return System.Globalization.CultureInfo.CurrentCulture;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime ParseDateExact(object text, object format, object provider)
        {
            // The text must match the format exactly, or ParseExact throws FormatException.
            return DateTime.ParseExact((string)text, (string)format, (IFormatProvider)provider);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TimeSpan GetTimeDifference(DateTime left, DateTime right)
        {
            // Positive when left is later than right; IsCacheExpired passes the current time
            // first, so a past stamp gives a positive age.
            return left - right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunPendingAction()
        {
            Account.Startup.Bootstrapper2.Warmup();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPlayerKernel(object ctx)
        {
            return ((IContext)ctx).PlayerKernel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentUri(object ctx)
        {
            return ((IContext)ctx).CurrentUri;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PlayNetworkStream(object kernel, object uri)
        {
            ((IPlayerKernel)kernel).LoadNetworkStream((Uri)uri);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentFile(object ctx)
        {
            return ((IContext)ctx).CurrentFile;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFilePath(object file)
        {
            return ((FileInformation)file).FilePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PlayMediaFile(object kernel, object path)
        {
            ((IPlayerKernel)kernel).LoadMediaFile((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InitializeKernel(object kernel)
        {
            // The bool returned by the kernel's Initialize is passed on unchanged.
            return ((IPlayerKernel)kernel).Initialize();
        }

        private partial struct DynamicCallSites
        {
            /// <summary>
            /// -1 before the first step; the value says where the load resumes after each await.
            /// </summary>
            public int State;

            public AsyncTaskMethodBuilder<bool> Builder;

            public LoadManager Owner;

            public string filePath;

            public Action<string> changeTextAction;

            public Action<double> changeProgressAction;

            /// <summary>
            /// One awaiter field per awaited result type, kept here between resumptions of the
            /// load.
            /// </summary>
            private TaskAwaiter taskAwaiter;

            private TaskAwaiter<bool> boolAwaiter;

            private TaskAwaiter<MatchResult> matchAwaiter;

            private TaskAwaiter<List<DmItem>> itemsAwaiter;

            private LoadType loadType;

            /// <summary>
            /// Stores the context and the comment list across awaits, so they survive each time the
            /// load resumes.
            /// </summary>
            private IContext context3;

            private List<DmItem> danmakuItems;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ShowMessageBox(object a)
            {
                // Raises a message box event carrying the text; how it is shown depends on whoever
                // handles that event.
                Torlatro.EventService.EventBaseExtension.Invoke(new Torlatro.EventService.Event.MessageBoxEvent((string)a));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetDefaultCache()
            {
                return MemoryCache.Default;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ContainsCacheKey(object a, object b, object c)
            {
                // The third argument is a region name, which MemoryCache.Default accepts only as
                // null; any other value throws NotSupportedException.
                return ((MemoryCache)a).Contains((string)b, (string)c);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetCacheValue(object a, object b, object c)
            {
                return ((MemoryCache)a).Get((string)b, (string)c);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ToUpperText(object a)
            {
                // ToUpper without arguments uses the current culture.
                return ((string)a).ToUpper();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetCommentCount(object a)
            {
                // Counts the comments through ICollection, so any collection of VisualDmItem
                // works.
                return ((ICollection<VisualDmItem>)a).Count;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetCurrentMatch(object a)
            {
                return ((IContext)a).CurrentMatch;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object AddLastPlayedItem(object a, object b)
            {
                // Passes the path to the library manager and returns its result as an object.
                return ((ILibraryManager)a).AddLastPlay((string)b);
            }
        }
    }
}
