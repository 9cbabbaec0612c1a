/*
 * Checks the comment manager against a loopback back end. The tests fetch and convert an episode's
 * comments, send a comment, keep a failed send in the send-comment cache, and resend cached
 * comments once matching succeeds. Loopback.CallAsync runs the given call while serving the given
 * body, optionally with an error status, and returns the request it saw together with the call's
 * result. The send tests set the shared context's current file and match, which the comment
 * manager reads, and reset them and clear the cache in finally so later tests start clean.
 */
using System.Linq;
using System.Threading.Tasks;
using IO.Swagger.Client;
using Newtonsoft.Json.Linq;
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.Swagger;
using Torlatro.DmEngine;
using Xunit;
using Zensatec.Cache.Accessor;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;

namespace PeldeRen.Tests.Services
{
    [Collection(TemporaryCacheDirectory.Name)]
    public class CommentManagerTests
    {
        public CommentManagerTests() => ServiceContext.Bind();

        [Fact]
        public async Task LoadsTheCommentsOfAnEpisode()
        {
            var commentManager = ServiceContext.Get<ICommentManager>();
            var (seen, comments) = await Loopback.CallAsync(c =>
            {
                IO.Swagger.Client.Configuration.Default.BasePath = c.BasePath;
                return commentManager.GetComments("42");
            }, "{\"comments\":[{\"cid\":5,\"p\":\"12.5,4,255,u1\",\"m\":\"hi\"},{\"cid\":6,\"p\":\"1,6,0,u2\",\"m\":\"x\"}]}");

            // The episode ID goes into the query string, and the fetch starts from 0.
            Assert.Equal("GET /api/Comment/GetAsync?episodeId=42&from=0", seen.Line);
            Assert.Equal(new[] { "hi", "x" }, comments.Select(c => c.Message));
            // Each p field holds time, mode, color and user ID, so "12.5,4,255,u1" becomes time
            // 12.5, bottom mode and user u1.
            Assert.Equal(12.5f, comments[0].Time);
            Assert.Equal(TextMode.Bottom, comments[0].Mode);
            Assert.Equal("u1", comments[0].UserID);
            // A mode the player does not draw falls back to scrolling.
            Assert.Equal((TextMode)1, comments[1].Mode);
        }

        [Fact]
        public async Task SendsACommentAndKeepsItCachedWhenTheBackEndFails()
        {
            var file = ServiceContext.NewVideoFile("ep03.mkv");
            var context = ServiceContext.Get<IContext>();
            context.CurrentFile = new FileInformation { FilePath = file };
            context.CurrentMatch = new MatchResult { EpisodeId = "42" };
            var commentManager = ServiceContext.Get<ICommentManager>();
            var sendCache = ServiceContext.Get<ISendCommentCacheAccessor>();
            try
            {
                // A successful reply carrying a cid means the comment is expected not to be
                // cached.
                var (seen, _) = await Loopback.CallAsync(async c =>
                {
                    IO.Swagger.Client.Configuration.Default.BasePath = c.BasePath;
                    await commentManager.SendComment(new DmItem { Message = "hello", Time = 3f, Mode = TextMode.Top, Color = 255 });
                    return 0;
                }, "{\"success\":true,\"cid\":9}");
                Assert.Equal("POST /api/Comment/SendCommentAsync?episodeId=42", seen.Line);
                Assert.Equal("hello", (string)JObject.Parse(seen.Body)["comment"]);
                Assert.DoesNotContain(await sendCache.GetAllSendCommentCache(), s => s.FileName == file);

                // A 500 status makes the send fail, so the comment is expected to stay in the
                // cache under the current file's path.
                await Loopback.CallAsync(async c =>
                {
                    IO.Swagger.Client.Configuration.Default.BasePath = c.BasePath;
                    await commentManager.SendComment(new DmItem { Message = "again" });
                    return 0;
                }, "{}", 500);
                Assert.Equal("again", (await sendCache.GetAllSendCommentCache()).Single(s => s.FileName == file).Message);
            }
            finally
            {
                context.CurrentFile = new FileInformation();
                context.CurrentMatch = null;
                // Removing the file's entry keeps a cached comment from leaking into later tests
                // that share the cache.
                await sendCache.RemoveSendCommentCache(file);
            }
        }

        [Fact]
        public async Task ResendingTheCachedCommentsEndsOnceTheyAreSent()
        {
            var file = ServiceContext.NewVideoFile("ep04.mkv");
            var context = ServiceContext.Get<IContext>();
            context.CurrentFile = new FileInformation { FilePath = file };
            context.CurrentMatch = new MatchResult { EpisodeId = "42" };
            var commentManager = ServiceContext.Get<ICommentManager>();
            var sendCache = ServiceContext.Get<ISendCommentCacheAccessor>();
            try
            {
                await Loopback.CallAsync(async c =>
                {
                    IO.Swagger.Client.Configuration.Default.BasePath = c.BasePath;
                    await commentManager.SendComment(new DmItem { Message = "later" });
                    return 0;
                }, "{}", 500);
                Assert.Single(await sendCache.GetAllSendCommentCache(), s => s.FileName == file);

                await Loopback.CallAsync(async c =>
                {
                    IO.Swagger.Client.Configuration.Default.BasePath = c.BasePath;
                    // The chooser picks the first candidate match for each cached file, and the
                    // served match names episode 42.
                    await commentManager.SendCommentsInCache((matches, path) => matches[0]);
                    return 0;
                }, "{\"success\":true,\"matches\":[{\"episodeId\":42,\"animeTitle\":\"A\",\"episodeTitle\":\"E4\",\"type\":1}]}");
                // Once the resend succeeds, the cache entry for the file is gone.
                Assert.DoesNotContain(await sendCache.GetAllSendCommentCache(), s => s.FileName == file);
            }
            finally
            {
                context.CurrentFile = new FileInformation();
                context.CurrentMatch = null;
                await sendCache.RemoveSendCommentCache(file);
            }
        }
    }
}
