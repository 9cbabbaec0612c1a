/*
 * Wires the application's service interfaces to their concrete implementations by binding each one
 * in the shared default injection context. A single static method makes all 25 bindings in
 * sequence. They cover playback, matching, comments, filters, downloads, updates, users,
 * playlists, TV, library and third-party features, plus the cache accessors. Every binding passes
 * the same true flag, so all registrations are configured alike.
 */
using AccountManagement;
using BackgroundCommands2;
using CacheEntityManagement;
using FrameNavigation;
using DanmakuComments;
using Zensatec.Cache.Accessor;
using Zensatec.ClientModel;
using EpisodeDistribution;
using Torlatro.Injection;
using FilterManagement;
using LibraryManagement;
using PlaybackSession;
using PlayListControl;
using ProductUpdates;
using RecentPlayClient;
using RemoteMatching;
using ThirdPartyProviders;
using TvManagement;
using CommentLoading;
using AutoDownload;

namespace ServiceBindings
{
    static class ServiceBootstrapper
    {
        /// <summary>
        /// Each call maps an interface to its implementation type on InjectionContext.Default, so a
        /// lookup of that interface through the default context gets the bound type.
        /// </summary>
        public static void RegisterServices()
        {
            InjectionContext.Default.Bind<IContext, PlaybackContext>(true);
            InjectionContext.Default.Bind<IMatchManager, MatchService>(true);
            InjectionContext.Default.Bind<ICommentManager, CommentManager>(true);
            InjectionContext.Default.Bind<ICacheEntityManager, CacheEntityManager>(true);
            InjectionContext.Default.Bind<IFrameHelperManager, FrameHelperManager>(true);
            InjectionContext.Default.Bind<IUpdateManager, UpdateManager>(true);
            InjectionContext.Default.Bind<IFilterManager, FilterManager>(true);
            InjectionContext.Default.Bind<IDistributionTaskManager, EpisodeTaskExecutor>(true);
            InjectionContext.Default.Bind<ICommandManager, BackgroundCommandManager>(true);
            InjectionContext.Default.Bind<IUserManager, UserManager>(true);
            InjectionContext.Default.Bind<IPlayListManager, PlayListManager>(true);
            InjectionContext.Default.Bind<ILoadManager, LoadManager>(true);
            InjectionContext.Default.Bind<IThirdPartyManager, ThirdPartyManager>(true);
            InjectionContext.Default.Bind<ITvManager, TvManager>(true);
            InjectionContext.Default.Bind<IRecentPlayManager, RecentPlayManager>(true);
            InjectionContext.Default.Bind<ILibraryManager, LibraryManager>(true);
            InjectionContext.Default.Bind<IAutoDownloadManager, AutoDownloadManager>(true);
            // The download engine and the HTTP video server are bound by fully qualified names,
            // choosing the MonoTorrent-based engine and the HttpStreaming server as their
            // implementations.
            InjectionContext.Default.Bind<Zensatec.Download.IDownloadEngine, Zensatec.Download.MonoTorrent.MonoTorrentEngine>(true);
            InjectionContext.Default.Bind<Zensatec.Download.IHttpVideoServer, HttpStreaming.HttpVideoServer>(true);
            // The remaining bindings register the cache accessors, mapping each cache-access
            // interface to its concrete accessor class.
            InjectionContext.Default.Bind<IMatchCacheAccessor, MatchCacheAccessor>(true);
            InjectionContext.Default.Bind<IPlayListAccessor, PlayListAccessor>(true);
            InjectionContext.Default.Bind<IRelatedCacheAccessor, RelatedCacheAccessor>(true);
            InjectionContext.Default.Bind<ICommentCacheAccessor, CommentCacheAccessor>(true);
            InjectionContext.Default.Bind<ISendCommentCacheAccessor, SendCommentCacheAccessor>(true);
            InjectionContext.Default.Bind<IRecentPlayAccessor, RecentPlayAccessor>(true);
        }
    }
}
