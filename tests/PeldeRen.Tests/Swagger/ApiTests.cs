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
        public async Task PlayHistoryAddPostsTheEpisodes()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new PlayHistoryApi(c).PlayHistoryAddPlayHistoryAsync(new UserAddPlayHistoryRequest { episodeIdList = new[] { 12L } }),
                "{\"success\":true}");
            AssertSent(seen, "POST /api/PlayHistory/AddPlayHistory", "episodeIdList", new[] { 12L });
            Assert.True(reply.success);
        }

        [Fact]
        public async Task FavoriteAddPostsTheAnime()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new FavoriteApi(c).FavoriteAddFavoriteAsync(new UserAddFavoriteRequest { animeId = 9 }),
                "{\"success\":false,\"errorMessage\":\"full\"}");
            AssertSent(seen, "POST /api/Favorite/AddFavorite", "animeId", 9);
            Assert.False(reply.success);
            Assert.Equal("full", reply.errorMessage);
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
        public async Task MatchPostsTheFileAndReadsTheMatches()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new MatchApi(c).MatchMatchAsyncAsync(new MatchRequest { fileHash = "abc" }),
                "{\"success\":true,\"matches\":[{\"episodeId\":1001}]}");
            AssertSent(seen, "POST /api/Match/MatchAsync", "fileHash", "abc");
            Assert.True(reply.isMatched);
            Assert.Equal(1001, reply.matches[0].episodeId);
        }

        [Fact]
        public async Task RelatedAddPostsTheUrl()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new RelatedApi(c).RelatedAddRelatedAsync(7, new UserAddRelatedRequest { url = "http://v/1" }),
                "{\"success\":true}");
            AssertSent(seen, "POST /api/Related/AddRelated?episodeId=7", "url", "http://v/1");
            Assert.True(reply.success);
        }

        [Fact]
        public async Task SearchEpisodesEscapesTheQuery()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new SearchApi(c).SearchSearchEpisodesAsyncAsync("a&b c", "1"),
                "{\"success\":true,\"animes\":[{\"animeTitle\":\"T\"}]}");
            AssertSent(seen, "GET /api/Search/SearchEpisodesAsync?anime=a%26b%20c&episode=1");
            Assert.Equal("T", reply.animes[0].animeTitle);
        }

        [Fact]
        public async Task SyncRulesPostsTheLocalIdsAndReadsTheRemoteRules()
        {
            var (seen, reply) = await Loopback.CallAsync(c => new SyncApi(c).SyncSyncAutoDownloadRulesAsync(new AutoDownloadRuleSyncRequest { currentRuleIds = new[] { "r1" } }),
                "{\"success\":true,\"rules\":[{\"id\":\"r2\"}],\"removedRuleIds\":[\"r1\"]}");
            AssertSent(seen, "POST /api/Sync/SyncAutoDownloadRules", "currentRuleIds", new[] { "r1" });
            Assert.Equal("r2", reply.rules[0].id);
            Assert.Equal(new[] { "r1" }, reply.removedRuleIds);
        }
    }
}
