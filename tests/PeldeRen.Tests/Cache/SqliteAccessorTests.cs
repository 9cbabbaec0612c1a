using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xunit;
using Zensatec.Cache.Accessor;
using Zensatec.Cache.Entity;

namespace PeldeRen.Tests.Cache
{
    [Collection(TemporaryCacheDirectory.Name)]
    public class SqliteAccessorTests
    {
        public SqliteAccessorTests() => TemporaryCacheDirectory.Use();

        [Fact]
        public async Task MatchKeepsOneRowPerHashOrName()
        {
            var accessor = new MatchCacheAccessor();
            await accessor.AddOrUpdate(new MatchEntity { FileHash = "AB12", FileName = "ep1.mkv", EID = 1, ATitle = "A" });
            Assert.Equal(1, (await accessor.FindMatchByHash("ab12")).EID);

            await accessor.AddOrUpdate(new MatchEntity { FileHash = "AB12", FileName = "ep1-renamed.mkv", EID = 2 });
            Assert.Null(await accessor.FindMatchByName("ep1.mkv"));
            Assert.Equal(2, (await accessor.FindMatchByName("EP1-RENAMED.MKV")).EID);

            await accessor.ClearAllMatch();
            Assert.Null(await accessor.FindMatchByHash("AB12"));
        }

        [Fact]
        public async Task PlayListAddsRemovesAndClearsPaths()
        {
            var accessor = new PlayListAccessor();
            Assert.Equal(2, await accessor.AddToPlayList(new[] { "/v/a.mkv", "/v/b.mkv" }));
            // A path already listed is replaced, not a failure of the whole batch.
            await accessor.AddToPlayList(new[] { "/v/A.mkv", "/v/c.mkv" });
            Assert.Equal(0, await accessor.AddToPlayList(" "));
            Assert.Equal(3, (await accessor.ReadPlayList()).Count);

            Assert.Equal(1, await accessor.RemoveFromPlayList("/v/b.mkv"));
            Assert.DoesNotContain("/v/b.mkv", await accessor.ReadPlayList());

            await accessor.ClearPlayList();
            Assert.Empty(await accessor.ReadPlayList());
        }

        [Fact]
        public async Task RecentPlayKeepsTheLastExitTimePerFile()
        {
            var accessor = new RecentPlayAccessor();
            await accessor.AddRecentPlay(new RecentPlayEntity { FilePath = "/v/a.mkv", ExitTime = 12.5f, LastPlayDateTime = DateTime.Now.AddHours(-1) });
            await accessor.AddRecentPlay(new RecentPlayEntity { FilePath = "/v/b.mkv", ExitTime = 3f, LastPlayDateTime = DateTime.Now });
            Assert.Equal(12.5f, await accessor.GetExitTimeOfFile("/v/a.mkv"));
            Assert.Equal(0f, await accessor.GetExitTimeOfFile("/v/none.mkv"));
            Assert.Equal("/v/b.mkv", (await accessor.GetLastPlayedFile()).FilePath);

            await accessor.AddRecentPlay(new RecentPlayEntity { FilePath = "/v/a.mkv", ExitTime = 30f, LastPlayDateTime = DateTime.Now.AddMinutes(1) });
            Assert.Equal(30f, await accessor.GetExitTimeOfFile("/v/a.mkv"));
            Assert.Equal("/v/a.mkv", (await accessor.GetLastPlayedFile()).FilePath);
            Assert.Equal(2, (await accessor.GetRecentPlayList()).Count);

            await accessor.RemoveRecentPlay("/v/a.mkv");
            Assert.Equal(0f, await accessor.GetExitTimeOfFile("/v/a.mkv"));
            await accessor.ClearRecentPlay();
            Assert.Empty(await accessor.GetRecentPlayList());
        }

        [Fact]
        public async Task RelatedReplacesThePairOfFileAndUrl()
        {
            var accessor = new RelatedCacheAccessor();
            await accessor.AddRelated(new RelatedEntity { FileName = "ep1.mkv", Url = "u1", Shift = 1.5 }, new RelatedEntity { FileName = "ep1.mkv", Url = "u2" });
            await accessor.AddRelated(new RelatedEntity { FileName = "ep1.mkv", Url = "u1", Shift = 3 });
            var related = await accessor.FindRelatedByFileName("ep1.mkv");
            Assert.Equal(2, related.Count);
            Assert.Equal(3, related.Single(r => r.Url == "u1").Shift);

            await accessor.RemoveRelated(new RelatedEntity { FileName = "ep1.mkv", Url = "u2" });
            Assert.Single(await accessor.FindRelatedByFileName("ep1.mkv"));
            await accessor.RemoveAllRelatedByFileName("ep1.mkv");
            Assert.Empty(await accessor.FindRelatedByFileName("ep1.mkv"));
        }

        [Fact]
        public async Task SendCommentRemovesByCidByFileAndAll()
        {
            var accessor = new SendCommentCacheAccessor();
            var cid = await accessor.AddSendComment(new SendCommentEntity { FileName = "ep1.mkv", Message = "hi", EID = 7 });
            Assert.InRange(cid, 1000000, 9999999);
            await accessor.AddSendComment(new SendCommentEntity { FileName = "ep1.mkv", Message = "again" });
            await accessor.AddSendComment(new SendCommentEntity { FileName = "ep2.mkv", Message = "other" });
            Assert.Equal("hi", (await accessor.GetAllSendCommentCache()).Single(c => c.CID == cid).Message);

            await accessor.RemoveSendCommentCache(cid);
            Assert.DoesNotContain(await accessor.GetAllSendCommentCache(), c => c.CID == cid);
            await accessor.RemoveSendCommentCache("ep1.mkv");
            Assert.Equal("ep2.mkv", (await accessor.GetAllSendCommentCache()).Single().FileName);
            await accessor.RemoveSendCommentCache(" ");
            Assert.False(await accessor.HasAnyCache());
        }

        [Fact]
        public async Task CommentsOfAnEpisodeAreReplacedAsAWhole()
        {
            var accessor = new CommentCacheAccessor();
            await accessor.AddComments(7, new[] { new CommentEntity { CID = 1, Message = "a" }, new CommentEntity { CID = 2 } }.ToList());
            Assert.All(await accessor.FindCommentsOfEid(7), c => Assert.Equal(7, c.EID));

            await accessor.AddComments(7, new[] { new CommentEntity { CID = 3 } }.ToList());
            Assert.Equal(3, (await accessor.FindCommentsOfEid(7)).Single().CID);
            await accessor.ClearComments();
            Assert.Empty(await accessor.FindCommentsOfEid(7));
        }

        [Fact]
        public async Task BangumiIsStoredUpdatedAndRemovedById()
        {
            var accessor = new BangumiCacheAccessor();
            await accessor.AddOrUpdateBangumi(new BangumiEntity { Id = 5, Title = "A", Rating = 7.5m });
            await accessor.AddOrUpdateBangumi(new BangumiEntity { Id = 5, Title = "B" });
            Assert.Equal("B", (await accessor.FindBangumiById(5)).Title);
            Assert.Single(await accessor.GetAllBangumi(), b => b.Id == 5);

            Assert.True(await accessor.RemoveBangumiById(5));
            Assert.False(await accessor.RemoveBangumiById(5));
            Assert.Null(await accessor.FindBangumiById(5));
        }
    }

    /// <summary>
    /// Both stores fix their files from the working directory on first use: open them once under a
    /// new temporary folder.
    /// </summary>
    [CollectionDefinition(Name)]
    public class TemporaryCacheDirectory
    {
        public const string Name = "Cache database";
        private static readonly object s_lock = new object();
        private static string s_path;

        public static void Use()
        {
            lock (s_lock)
            {
                if (s_path != null) return;
                var previous = Environment.CurrentDirectory;
                s_path = Path.Combine(Path.GetTempPath(), "PeldeRen.Cache." + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(s_path);
                Environment.CurrentDirectory = s_path;
                try
                {
                    RuntimeHelpers.RunClassConstructor(typeof(ConnectionBuilder).TypeHandle);
                    RuntimeHelpers.RunClassConstructor(typeof(Zensatec.Cache.Accessor.Implementation.ConnectionBuilder).TypeHandle);
                    RuntimeHelpers.RunClassConstructor(typeof(Zensatec.Cache.Accessor.Implementation.LiteDb).TypeHandle);
                }
                finally
                {
                    Environment.CurrentDirectory = previous;
                }
            }
        }
    }
}
