/*
 * Tests the directory cache, which keeps entities as files in a folder named after the entity type
 * under its root. Each test gets a fresh temporary root, and xUnit deletes it by calling Dispose
 * after every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torlatro.Cache;
using Torlatro.DmEngine;
using Xunit;
using Zensatec.ClientModel.Cache;

namespace PeldeRen.Tests.Torlatro
{
    public class DirectoryCacheManagerTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_folder)) { Directory.Delete(m_folder, true); }
        }

        [Fact]
        public void StoresFindsAndRemovesAnEntityOnDiskSkippingABadFile()
        {
            var comment = new DmItem { ID = 3, Time = 1.5f, Mode = TextMode.Bottom, Color = 0xFFFFFF, Message = "hi" };
            var cache = new DirectoryCacheManager<CommentCacheEntity>(m_folder);
            cache.AddCache(new CommentCacheEntity { Key = "video1", Comments = new List<DmItem> { comment } });
            // A truncated XML file is planted beside the stored entity, in the same type-named
            // folder.
            File.WriteAllText(Path.Combine(m_folder, nameof(CommentCacheEntity), "broken"), "<CommentCacheEntity");

            // The bad file doesn't stop the query. The good entity comes back with comments equal
            // by content, and the cache has stamped it with a LastEditTime.
            var found = cache.QueryCache("video1").Single();
            Assert.Equal(new[] { comment }, found.Comments);
            Assert.False(string.IsNullOrEmpty(found.LastEditTime));
            Assert.Equal("video1", cache.CacheEntities.Single().Key);

            cache.RemoveCache("video1");
            Assert.Empty(cache.QueryCache("video1"));
            // Querying the bad file's name finds nothing, and the file itself has been deleted
            // from disk.
            Assert.Empty(cache.QueryCache("broken"));
            Assert.False(File.Exists(Path.Combine(m_folder, nameof(CommentCacheEntity), "broken")));
        }
    }
}
