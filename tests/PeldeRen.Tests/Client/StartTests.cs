using PeldeRen.Tests.Cache;
using PeldeRen.Tests.Services;
using ServiceBindings;
using Torlatro.Injection;
using Xunit;
using Zensatec.ClientModel;
using Zensatec.Download;
using Zensatec.Player;
using Zensatec.Player.VideoParser;

namespace PeldeRen.Tests.Client
{
    [Collection(TemporaryCacheDirectory.Name)]
    public class StartTests
    {
        [Fact]
        public void ServicesTheCodeResolvesComeBackAsTheirImplementations()
        {
            TemporaryCacheDirectory.Use();
            ServiceBootstrapper.RegisterServices();
            PlayerRegister.RegisterInjection();
            try
            {
                // Comment, play list, load and library managers reach the frame helper, whose members
                // name WPF types, which Mono lacks.
                var context = InjectionContext.Default;
                Assert.IsType<PlaybackSession.PlaybackContext>(context.GetObject<IContext>());
                Assert.IsType<AccountManagement.UserManager>(context.GetObject<IUserManager>());
                Assert.IsType<Zensatec.Download.MonoTorrent.MonoTorrentEngine>(context.GetObject<IDownloadEngine>());
                Assert.IsType<HttpStreaming.HttpVideoServer>(context.GetObject<IHttpVideoServer>());
                Assert.IsType<FFmpegVideoParser>(context.GetObject<IVideoParser>());
            }
            finally
            {
                // The other tests start from their own bindings.
                ServiceContext.Bind();
            }
        }
    }
}
