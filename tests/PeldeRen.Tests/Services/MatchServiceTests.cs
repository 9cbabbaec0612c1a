/*
 * Tests the match manager's two sources of episode matches: a back end reached over HTTP and a
 * local store that the manager writes. WithBackEnd points the shared default client configuration
 * at a short-lived loopback listener, runs one call, and returns what the listener received along
 * with the call's result. The listener closes when the call returns, so any later GetMatches that
 * succeeds must have been answered from the store. That is how these tests show that the store
 * answers first.
 */
using System.Threading.Tasks;
using IO.Swagger.Client;
using Newtonsoft.Json.Linq;
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.Swagger;
using Xunit;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;

namespace PeldeRen.Tests.Services
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so these tests don't overlap
    /// with others that bind the same services and cache directory.
    /// </summary>
    [Collection(TemporaryCacheDirectory.Name)]
    public class MatchServiceTests
    {
        private const string OneMatch = "{\"success\":true,\"matches\":[{\"episodeId\":1001,\"animeTitle\":\"A\",\"episodeTitle\":\"E1\",\"type\":1}]}";

        /// <summary>
        /// xUnit builds a new instance for each test, so the services are bound afresh before every
        /// test.
        /// </summary>
        public MatchServiceTests() => ServiceContext.Bind();

        // The back end is the loopback listener while it runs; once it has closed, calls to it fail.
        private static Task<(Loopback.Seen seen, T result)> WithBackEnd<T>(System.Func<Task<T>> call, string reply)
        {
            return Loopback.CallAsync(c =>
            {
                // The call is not handed c, so only the default configuration can carry the
                // listener's base path. It keeps pointing there after the listener has closed.
                IO.Swagger.Client.Configuration.Default.BasePath = c.BasePath;
                return call();
            }, reply);
        }

        [Fact]
        public async Task MatchesAFileThroughTheBackEndThenTheCacheAnswersWithoutIt()
        {
            var file = ServiceContext.NewVideoFile("ep01.mkv");
            var matchManager = ServiceContext.Get<IMatchManager>();
            var fileInfo = new FileInformation { FilePath = file };

            var (seen, matches) = await WithBackEnd(() => matchManager.GetMatches(fileInfo), OneMatch);
            Assert.Equal("POST /api/Match/MatchAsync", seen.Line);
            // GetMatches fills fileInfo.Hash as a side effect, 32 characters long, and the same
            // text goes out as the fileHash field of the request body.
            Assert.Equal(32, fileInfo.Hash.Length);
            Assert.Equal(fileInfo.Hash, (string)JObject.Parse(seen.Body)["fileHash"]);
            var match = Assert.Single(matches);
            // The numeric episodeId 1001 in the reply comes back as the string "1001".
            Assert.Equal("1001", match.EpisodeId);

            await matchManager.AddOrUpdateMatch(match, fileInfo);
            // A fresh FileInformation for the same path still gets the stored match, episode title
            // included, although the listener has already closed.
            var cached = Assert.Single(await matchManager.GetMatches(new FileInformation { FilePath = file }));
            Assert.Equal("1001", cached.EpisodeId);
            Assert.Equal("E1", cached.EpisodeTitle);
        }

        [Fact]
        public async Task AnEmptyMatchKeptForAFileOverridesTheBackEnd()
        {
            var file = ServiceContext.NewVideoFile("ep02.mkv");
            var matchManager = ServiceContext.Get<IMatchManager>();
            // A null match stored for the file is kept as an empty match. Below, the back end
            // offers a real match, yet the single result is still that empty one.
            await matchManager.AddOrUpdateMatch(null, new FileInformation { FilePath = file });

            var (_, matches) = await WithBackEnd(() => matchManager.GetMatches(new FileInformation { FilePath = file }), OneMatch);
            Assert.True(Assert.Single(matches).IsEmptyMatch());
        }
    }
}
