using System.Threading.Tasks;
using IO.Swagger.Api;
using IO.Swagger.Client;
using Newtonsoft.Json.Linq;
using Xunit;
using Zensatec.Entity.Model;

namespace PeldeRen.Tests.Swagger
{
    public class ApiTests
    {
        private static void AssertSent(Loopback.Seen seen, string line, string field = null, object value = null)
        {
            Assert.Equal(line, seen.Line);
            Assert.Equal("Bearer " + Loopback.Token, seen.Authorization);
            Assert.Equal("Tests", seen.UserAgent);
            if (field != null) Assert.Equal(JToken.FromObject(value), JObject.Parse(seen.Body)[field]);
        }

        [Fact]
        public async Task AuthLoginPostsTheRequestAndReadsTheLogin()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new AuthApi(c).AuthLoginAsync(new LoginRequest { userName = "user" }),
                "{\"success\":true,\"userId\":7,\"token\":\"jwt-2\"}");
            AssertSent(seen, "POST /api/Auth/Login", "userName", "user");
            Assert.True(reply.success);
            Assert.Equal(7, reply.userId);
            Assert.Equal("jwt-2", reply.token);
        }

        [Fact]
        public async Task HomepageGetSendsTheFlagInTheQuery()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new HomepageApi(c).HomepageGetHomepageAsync(true),
                "{\"success\":true,\"shinBangumiList\":[{\"animeId\":3}]}");
            AssertSent(seen, "GET /api/Homepage/GetHomepage?isUwp=true");
            Assert.Equal(3, reply.shinBangumiList[0].animeId);
        }

        [Fact]
        public async Task BangumiSeasonLeavesNullArgumentsOut()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new BangumiApi(c).BangumiGetSeasonBangumiOfAnimeAsync(2024, 4, null),
                "{\"success\":true,\"bangumiList\":[{\"animeId\":5}]}");
            AssertSent(seen, "GET /api/Bangumi/GetSeasonBangumiOfAnime?year=2024&month=4");
            Assert.Equal(5, reply.bangumiList[0].animeId);
        }

        [Fact]
        public async Task CommentSendPostsTheCommentAndAFailedStatusThrows()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new CommentApi(c).CommentSendCommentAsyncAsync(42, new SendCommentRequest { comment = "hi" }),
                "{\"success\":true,\"cid\":99}");
            AssertSent(seen, "POST /api/Comment/SendCommentAsync?episodeId=42", "comment", "hi");
            Assert.Equal(99, reply.cid);

            var error = await Assert.ThrowsAsync<ApiException>(() => Loopback.CallAsync(c => new CommentApi(c).CommentGetAsyncAsync(42, 0), "{}", 401));
            Assert.Equal(401, error.ErrorCode);
        }

        [Fact]
        public async Task SearchEpisodesEscapesTheQuery()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new SearchApi(c).SearchSearchEpisodesAsyncAsync("a&b c", "1"),
                "{\"success\":true,\"animes\":[{\"animeTitle\":\"T\"}]}");
            AssertSent(seen, "GET /api/Search/SearchEpisodesAsync?anime=a%26b%20c&episode=1");
            Assert.Equal("T", reply.animes[0].animeTitle);
        }
    }
}
