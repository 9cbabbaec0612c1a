/*
 * Checks the requests that the generated API clients send to the loopback back end. It covers the
 * request line each method builds, the bearer token and user agent taken from the configuration,
 * and the parsing of a small JSON reply.
 */
using System.Threading.Tasks;
using IO.Swagger.Api;
using Xunit;

namespace PeldeRen.Tests.Swagger
{
    public class ApiTests
    {
        /// <summary>
        /// Every request must carry the configuration's token in a Bearer header, plus its user
        /// agent, Tests.
        /// </summary>
        private static void AssertSent(Loopback.Seen seen, string line)
        {
            Assert.Equal(line, seen.Line);
            Assert.Equal("Bearer " + Loopback.Token, seen.Authorization);
            Assert.Equal("Tests", seen.UserAgent);
        }

        [Fact]
        public async Task HomepageGetSendsTheFlagInTheQuery()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new HomepageApi(c).HomepageGetHomepageAsync(true),
                "{\"success\":true,\"shinBangumiList\":[{\"animeId\":3}]}");
            // The true flag is written in lower case in the query.
            AssertSent(seen, "GET /api/Homepage/GetHomepage?isUwp=true");
            Assert.Equal(3, reply.shinBangumiList[0].animeId);
        }

        [Fact]
        public async Task BangumiSeasonLeavesNullArgumentsOut()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new BangumiApi(c).BangumiGetSeasonBangumiOfAnimeAsync(2024, 4, null),
                "{\"success\":true,\"bangumiList\":[{\"animeId\":5}]}");
            // The null third argument is left out of the query, leaving only year and month.
            AssertSent(seen, "GET /api/Bangumi/GetSeasonBangumiOfAnime?year=2024&month=4");
            Assert.Equal(5, reply.bangumiList[0].animeId);
        }

        [Fact]
        public async Task SearchEpisodesEscapesTheQuery()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new SearchApi(c).SearchSearchEpisodesAsyncAsync("a&b c", "1"),
                "{\"success\":true,\"animes\":[{\"animeTitle\":\"T\"}]}");
            // The ampersand and space in the anime text are percent-escaped as %26 and %20, so
            // they don't split the query.
            AssertSent(seen, "GET /api/Search/SearchEpisodesAsync?anime=a%26b%20c&episode=1");
            Assert.Equal("T", reply.animes[0].animeTitle);
        }
    }
}
