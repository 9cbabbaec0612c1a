/*
 * Brings up the service container as the start does, under a temporary cache directory, then
 * checks that each service interface resolves to its expected concrete type and that the command
 * manager offers the expected background commands. The steps run in this order: the cache
 * directory, the service registrations, the player injections, and last the null hold for the
 * frame helper. The try/finally calls ServiceContext.Bind on every path, so later classes get
 * their usual bindings back even when an assertion fails.
 */
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.Services;
using ServiceBindings;
using Torlatro.Injection;
using Xunit;
using Zensatec.Cache.Accessor;
using Zensatec.ClientModel;
using Zensatec.Download;
using Zensatec.Player;
using Zensatec.Player.VideoParser;

namespace PeldeRen.Tests.Client
{
    /// <summary>
    /// Because this class shares the xUnit collection named by TemporaryCacheDirectory.Name, xUnit
    /// never runs it in parallel with the other classes in that collection, which also change the
    /// process-wide bindings and the cache location.
    /// </summary>
    [Collection(TemporaryCacheDirectory.Name)]
    public class StartTests
    {
        [Fact]
        public void ServicesTheCodeResolvesComeBackAsTheirImplementations()
        {
            // Runs before any registration, so the services resolved below are created with the
            // temporary cache already in place.
            TemporaryCacheDirectory.Use();
            ServiceBootstrapper.RegisterServices();
            PlayerRegister.RegisterInjection();
            try
            {
                // The frame helper and the comment renderer name WPF types, which Mono lacks; the
                // frame helper is held as null so the services that take it still come up.
                ServiceContext.HoldAsNull(typeof(IFrameHelperManager));
                // Each pair is an interface and the type the container should return.
                // Assert.IsType checks the exact runtime type, so a subclass or a wrapper would
                // fail the check.
                var bindings = new[]
                {
                    (typeof(IContext), typeof(PlaybackSession.PlaybackContext)),
                    (typeof(IMatchManager), typeof(RemoteMatching.MatchService)),
                    (typeof(ICommentManager), typeof(DanmakuComments.CommentManager)),
                    (typeof(ICacheEntityManager), typeof(CacheEntityManagement.CacheEntityManager)),
                    (typeof(IUpdateManager), typeof(ProductUpdates.UpdateManager)),
                    (typeof(IFilterManager), typeof(FilterManagement.FilterManager)),
                    (typeof(IDistributionTaskManager), typeof(EpisodeDistribution.EpisodeTaskExecutor)),
                    (typeof(ICommandManager), typeof(BackgroundCommands2.BackgroundCommandManager)),
                    (typeof(IUserManager), typeof(AccountManagement.UserManager)),
                    (typeof(IPlayListManager), typeof(PlayListControl.PlayListManager)),
                    (typeof(ILoadManager), typeof(CommentLoading.LoadManager)),
                    (typeof(IThirdPartyManager), typeof(ThirdPartyProviders.ThirdPartyManager)),
                    (typeof(ITvManager), typeof(TvManagement.TvManager)),
                    (typeof(IRecentPlayManager), typeof(RecentPlayClient.RecentPlayManager)),
                    (typeof(ILibraryManager), typeof(LibraryManagement.LibraryManager)),
                    (typeof(IAutoDownloadManager), typeof(AutoDownload.AutoDownloadManager)),
                    (typeof(IDownloadEngine), typeof(Zensatec.Download.MonoTorrent.MonoTorrentEngine)),
                    (typeof(IHttpVideoServer), typeof(HttpStreaming.HttpVideoServer)),
                    (typeof(IMatchCacheAccessor), typeof(MatchCacheAccessor)),
                    (typeof(IPlayListAccessor), typeof(PlayListAccessor)),
                    (typeof(IRelatedCacheAccessor), typeof(RelatedCacheAccessor)),
                    (typeof(ICommentCacheAccessor), typeof(CommentCacheAccessor)),
                    (typeof(ISendCommentCacheAccessor), typeof(SendCommentCacheAccessor)),
                    (typeof(IRecentPlayAccessor), typeof(RecentPlayAccessor)),
                    (typeof(IVideoParser), typeof(FFmpegVideoParser)),
                };
                foreach (var (service, implementation) in bindings)
                    Assert.IsType(implementation, InjectionContext.Default.GetObject(service));
                // The command manager is itself resolved from the container, so its command list
                // reflects the bindings made above.
                var commands = InjectionContext.Default.GetObject<ICommandManager>().GetAvailableCommands();
                // The start's InitializeLibrary renews the saved session itself.
                Assert.DoesNotContain(commands, command => command is AutoLogin.AutoLoginCommand);
                // The daily episode task is the one background command whose presence is checked.
                Assert.Contains(commands, command => command is DailyEpisodeTask.DailyEpisodeTaskCommand);
            }
            finally
            {
                // The other tests start from their own bindings.
                ServiceContext.Bind();
            }
        }
    }
}
