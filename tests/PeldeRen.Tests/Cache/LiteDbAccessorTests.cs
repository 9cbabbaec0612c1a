/*
 * Checks the library-file cache accessor over one file's life: the file is added, found among the
 * registered hashes, matched to an episode and removed by its path, after which a lookup by id
 * gives null.
 */
using System;
using System.Threading.Tasks;
using Xunit;
using Zensatec.Cache;
using Zensatec.Cache.Accessor.Implementation;

namespace PeldeRen.Tests.Cache
{
    [Collection(TemporaryCacheDirectory.Name)]
    public class LiteDbAccessorTests
    {
        public LiteDbAccessorTests() => TemporaryCacheDirectory.Use();

        [Fact]
        public async Task LibraryFilesAreStoredMatchedAndRemovedByPath()
        {
            var accessor = new LibraryFileCacheAccessor();
            var file = accessor.CreateNewLibraryFile();
            file.FileId = Guid.NewGuid();
            file.Path = "/v/l.mkv";
            file.Hash = "abc123";
            Assert.True(accessor.AddOrUpdate(file));
            // The hash stored in lower case is listed in upper case.
            Assert.Contains("ABC123", await Library.Instance.GetRegisteredHashesAsync());

            accessor.UpdateMatch(file.FileId, 9, 90001, "Anime", "Episode");
            Assert.Equal(90001, accessor.FindByFileId(file.FileId).EpisodeId);

            accessor.RemoveByPath(new[] { "/v/l.mkv" });
            Assert.Null(accessor.FindByFileId(file.FileId));
        }
    }
}
