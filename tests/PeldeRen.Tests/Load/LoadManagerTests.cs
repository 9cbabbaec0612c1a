/*
 * Runs the load manager end to end against a loopback back end: a video file is matched, the
 * episode's comments are fetched, and the filters set in the constructor drop some of them. The
 * constructor binds the cache, third-party, filter and load managers. It then runs
 * CacheEntityManager's static constructor while the working directory points at a temporary
 * folder, so the comment cache lands there. A second test checks that an address that is not a
 * file is neither matched nor sent to the back end.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CacheEntityManagement;
using IO.Swagger.Client;
using FilterManagement;
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.Services;
using ThirdPartyProviders;
using Torlatro.Injection;
using Xunit;
using CommentLoading;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity;
using Loopback = PeldeRen.Tests.ClientLibrary.Loopback;

namespace PeldeRen.Tests.Load
{
    [Collection(TemporaryCacheDirectory.Name)]
    public class LoadManagerTests
    {
        public LoadManagerTests()
        {
            ServiceContext.Bind();
            var context = InjectionContext.Default;
            context.Bind<ICacheEntityManager, CacheEntityManager>(true);
            context.Bind<IThirdPartyManager, ThirdPartyManager>(true);
            context.Bind<IFilterManager, FilterManager>(true);
            context.Bind<ILoadManager, LoadManager>(true);
            // The comment cache lives beside the working directory; keep it in a temporary one.
            var previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Directory.GetParent(ServiceContext.NewVideoFile("cache")).FullName;
            // RunClassConstructor forces the static constructor to run now, while the temporary
            // directory is current, rather than on first use later.
            RuntimeHelpers.RunClassConstructor(typeof(CacheEntityManager).TypeHandle);
            Environment.CurrentDirectory = previous;
            // The server's rules were fetched today, so only the rules set here apply.
            GlobalConfig.Filter.Config.LastDownload = DateTime.Today.ToString("yyyy-MM-dd");
            // Adds a regex rule for messages that start with "ad" and a plain-text rule for
            // "Spoiler".
            GlobalConfig.Filter.Config.OfficialFilter = new[] { new FilterItem { FilterString = "^ad", IsRegex = true } };
            GlobalConfig.Filter.Config.CustomFilter = new[] { new FilterItem { FilterString = "Spoiler" } };
        }

        [Fact]
        public async Task LoadingAFileMatchesItAndGivesItsCommentsWithoutTheFilteredOnes()
        {
            var file = ServiceContext.NewVideoFile("ep05.mkv");
            // A comment file beside it that its provider cannot read costs only its own comments.
            File.WriteAllText(Path.ChangeExtension(file, ".xml"), "<x><d p=\"1,1,25,16777215,1600000000\">unread</d></x>");
            var loadManager = InjectionContext.Default.GetObject<ILoadManager>();
            // The loopback answers the match request and the comment request for episode 50001,
            // and returns null for anything else.
            using (var backEnd = new Loopback((request, body) =>
                request.StartsWith("POST /api/Match/MatchAsync") ? "{\"success\":true,\"matches\":[{\"episodeId\":50001,\"animeTitle\":\"A\",\"episodeTitle\":\"E5\",\"type\":1}]}"
                : request == "GET /api/Comment/GetAsync?episodeId=50001&from=0" ? "{\"comments\":[" +
                    "{\"cid\":1,\"p\":\"1,1,16777215,u1\",\"m\":\"hello\"}," +
                    "{\"cid\":2,\"p\":\"2,1,16777215,u2\",\"m\":\"a spoiler here\"}," +
                    "{\"cid\":3,\"p\":\"3,5,16777215,u3\",\"m\":\"ad: buy now\"}," +
                    "{\"cid\":4,\"p\":\"4,4,255,u4\",\"m\":\"bye\"}]}"
                : null))
            {
                // Redirects the generated client's shared default configuration to the loopback.
                IO.Swagger.Client.Configuration.Default.BasePath = backEnd.Address + "api/";

                var comments = await loadManager.LoadCommentsAsync(file, new MatchContext(), true);

                Assert.Equal(MatchType.Normal, InjectionContext.Default.GetObject<IContext>().MatchType);
                // Of the four comments, only "hello" and "bye" should survive: "ad: buy now" falls
                // to the regex rule, and the test expects "a spoiler here" to be dropped as well.
                Assert.Equal(new[] { "hello", "bye" }, comments.Select(c => c.Message));
            }
        }

        [Fact]
        public async Task AnAddressOfAKindThatIsNoFileEndsWithNoMatchAndNoComments()
        {
            var loadManager = InjectionContext.Default.GetObject<ILoadManager>();
            using (var backEnd = new Loopback((request, body) => "{}"))
            {
                IO.Swagger.Client.Configuration.Default.BasePath = backEnd.Address + "api/";

                // A magnet link is not a local file, so the load is expected to finish without any
                // back-end request.
                var comments = await loadManager.LoadCommentsAsync("magnet:?xt=urn:btih:0123456789abcdef0123456789abcdef01234567", new MatchContext(), true);

                Assert.Empty(comments);
                Assert.Equal(MatchType.MatchNone, InjectionContext.Default.GetObject<IContext>().MatchType);
                // Requests records every call the loopback saw; an empty list means neither
                // matching nor comment loading reached it.
                Assert.Empty(backEnd.Requests);
            }
        }
    }
}
