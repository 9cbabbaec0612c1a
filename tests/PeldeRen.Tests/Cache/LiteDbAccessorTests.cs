using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LiteDB;
using Xunit;
using Zensatec.Cache;
using Zensatec.Cache.Accessor.Implementation;
using Zensatec.Cache.Entity;
using Zensatec.Cache.LiteEntity;

namespace PeldeRen.Tests.Cache
{
    [Collection(TemporaryCacheDirectory.Name)]
    public class LiteDbAccessorTests
    {
        public LiteDbAccessorTests() => TemporaryCacheDirectory.Use();

        [Fact]
        public async Task MatchCopiesTheSqliteRowsOnceAndKeepsOnePerHashOrPath()
        {
            await new Zensatec.Cache.Accessor.MatchCacheAccessor().AddOrUpdate(new MatchEntity { FileHash = "OLD1", FileName = "old.mkv", EID = 41, ATitle = "Old" });
            var accessor = new MatchCacheAccessor();
            Assert.Equal(41, accessor.FindMatchByHash("OLD1").EpisodeId);

            await accessor.AddOrUpdate(new MatchLiteEntity { FileHash = "H1", FileName = "a.mkv", FilePath = "/v/a.mkv", EpisodeId = 1 });
            await accessor.AddOrUpdate(new MatchLiteEntity { FileHash = "H2", FileName = "a.mkv", FilePath = "/v/a.mkv", EpisodeId = 2 });
            Assert.Null(accessor.FindMatchByHash("H1"));
            Assert.Equal(2, accessor.FindMatchByPath("/v/a.mkv").EpisodeId);

            await accessor.ClearAllMatch();
            Assert.Null(accessor.FindMatchByName("a.mkv"));
            Assert.Null(accessor.FindMatchByHash("OLD1"));
        }

        [Fact]
        public void PlayListAddsRenamesRemovesAndDeletes()
        {
            var accessor = new PlayListAccessor();
            var id = accessor.CreateNewPlayList().Id;
            accessor.AddFilesToPlayList(id, new[] { "/v/a.mkv", "/v/b.mkv", "/v/c.mkv" });
            accessor.RenamePlayList(id, "Series");
            Assert.Equal("Series", accessor.GetAllPlayList().Single(p => p.Id == id).Name);

            accessor.RemoveFilesFromPlayList(id, new[] { "/v/b.mkv" });
            Assert.Equal(new[] { "/v/a.mkv", "/v/c.mkv" }, accessor.ReadPlayList(id));

            Assert.True(accessor.DeletePlayList(id));
            Assert.DoesNotContain(accessor.GetAllPlayList(), p => p.Id == id);
        }

        [Fact]
        public void RecentPlayUpdatesThePlayOfAFileAndRemovesIt()
        {
            var accessor = new RecentPlayAccessor();
            accessor.AddRecentPlay("/v/r.mkv", 10f, 0.2f, "HR");
            accessor.AddRecentPlay("/v/r.mkv", 20f, 0.4f, "HR");
            Assert.Equal(20f, accessor.GetExitTimeOfFile("/v/r.mkv"));
            Assert.Equal(0.4f, accessor.GetPositionOfFile("/v/r.mkv"));

            accessor.RemoveRecentPlay("/v/r.mkv");
            Assert.Null(accessor.GetRecentPlayOfFile("/v/r.mkv"));
        }

        [Fact]
        public async Task RelatedKeepsOneEntryPerUrlOfAFile()
        {
            var accessor = new RelatedCacheAccessor();
            await accessor.AddRelated("r.mkv", "u1", 1f);
            await accessor.AddRelated("r.mkv", "u2", 0f);
            await accessor.AddRelated("r.mkv", "u1", 3f);
            var related = (await accessor.FindRelatedByFileName("r.mkv")).Related;
            Assert.Equal(2, related.Count);
            Assert.Equal(3, related.Single(r => r.Url == "u1").Shift);

            await accessor.RemoveRelated("r.mkv", "u2");
            Assert.Single((await accessor.FindRelatedByFileName("r.mkv")).Related);
            await accessor.RemoveAllRelatedByFileName("r.mkv");
            Assert.Null(await accessor.FindRelatedByFileName("r.mkv"));
        }

        [Fact]
        public async Task SendCommentRemovesByCidByFileAndAll()
        {
            var accessor = new SendCommentCacheAccessor();
            var cid = await accessor.AddSendComment(new SendCommentLiteEntity { FileName = "s1.mkv", Message = "hi" });
            await accessor.AddSendComment(new SendCommentLiteEntity { FileName = "s2.mkv", Message = "other" });
            Assert.Equal("hi", (await accessor.GetAllSendCommentCache()).Single(c => c.CID == cid).Message);

            await accessor.RemoveSendCommentCache(cid);
            await accessor.RemoveSendCommentCache("s2.mkv");
            Assert.DoesNotContain(await accessor.GetAllSendCommentCache(), c => c.FileName == "s1.mkv" || c.FileName == "s2.mkv");
            await accessor.RemoveSendCommentCache("");
            Assert.False(await accessor.HasAnyCache());
        }

        [Fact]
        public void BangumiDetailsAndEpisodeHistoryAreUpdatedInPlace()
        {
            var accessor = new BangumiCacheAccessor();
            accessor.AddOrUpdate(new BangumiDetailsLiteEntity { Id = ObjectId.NewObjectId(), AnimeId = 9, AnimeTitle = "A" });
            accessor.AddOrUpdate(new BangumiDetailsLiteEntity { Id = ObjectId.NewObjectId(), AnimeId = 9, AnimeTitle = "B" });
            Assert.Equal("B", accessor.FindBangumiDetails(9).AnimeTitle);

            var time = new DateTime(2024, 5, 1);
            accessor.AddEpisodePlayHistory(1, 9, 90001, time.AddDays(-1));
            accessor.AddEpisodePlayHistory(1, 9, 90001, time);
            accessor.AddEpisodePlayHistory(1, 9, 90002, time);
            var episodes = accessor.FindBangumiEpisodeHistory(1, 9).Episodes;
            Assert.Equal(2, episodes.Count);
            Assert.Equal(time, episodes.Single(e => e.EpisodeId == 90001).LastWatched);
        }

        [Fact]
        public async Task LibraryFilesAreStoredMatchedAndRemovedByPath()
        {
            var accessor = new LibraryFileCacheAccessor();
            var file = accessor.CreateNewLibraryFile();
            file.FileId = Guid.NewGuid();
            file.Path = "/v/l.mkv";
            file.Hash = "abc123";
            Assert.True(accessor.AddOrUpdate(file));
            Assert.Contains("ABC123", await Library.Instance.GetRegisteredHashesAsync());

            accessor.UpdateMatch(file.FileId, 9, 90001, "Anime", "Episode");
            Assert.Equal(90001, accessor.FindByFileId(file.FileId).EpisodeId);

            accessor.RemoveByPath(new[] { "/v/l.mkv" });
            Assert.Null(accessor.FindByFileId(file.FileId));
        }

        [Fact]
        public void DownloadTasksAreUpsertedWithTheirFilesAndDeleted()
        {
            var accessor = new DownloadCacheAccessor();
            var task = new DownloadTaskLiteEntity
            {
                Id = "HASH1", Title = "a",
                Files = new List<DownloadTaskFileLiteEntity> { new DownloadTaskFileLiteEntity { FileIndex = 0, FileName = "a.mkv", FileSize = 10 } },
            };
            accessor.UpsertDownloadTask(task);
            task.Title = "b";
            accessor.UpsertDownloadTasks(new List<DownloadTaskLiteEntity> { task });
            var stored = accessor.GetAllDownloadTasks().Single(t => t.Id == "HASH1");
            Assert.Equal("b", stored.Title);
            Assert.Equal("a.mkv", stored.Files.Single().FileName);

            accessor.DeleteDownloadTask("HASH1");
            Assert.DoesNotContain(accessor.GetAllDownloadTasks(), t => t.Id == "HASH1");
        }

        [Fact]
        public void PreferencesHoldStringsAndJsonValues()
        {
            var accessor = new PreferenceCacheAccessor();
            accessor.Set("player", "volume", 40);
            accessor.Set("player", "volume", 55);
            accessor.Set("player", "skin", "dark");
            Assert.Equal(55, accessor.Get("player", "volume", 0));
            Assert.Equal("dark", accessor.Get("player", "skin", "light"));

            accessor.DeletePreference("player", "volume");
            Assert.Equal(-1, accessor.Get("player", "volume", -1));
        }
    }
}
