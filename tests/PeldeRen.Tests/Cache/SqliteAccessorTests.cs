/*
 * Checks the related-file cache accessor and defines the test collection that every cache-touching
 * test joins. TemporaryCacheDirectory.Use makes sure the stores are first opened under a temporary
 * folder before any test uses them.
 */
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
        public async Task RelatedReplacesThePairOfFileAndUrl()
        {
            var accessor = new RelatedCacheAccessor();
            await accessor.AddRelated(new RelatedEntity { FileName = "ep1.mkv", Url = "u1", Shift = 1.5 }, new RelatedEntity { FileName = "ep1.mkv", Url = "u2" });
            // Adding u1 again for the same file replaces its pair rather than adding a third
            // entry. Two entries remain, and u1's shift is now 3 instead of 1.5.
            await accessor.AddRelated(new RelatedEntity { FileName = "ep1.mkv", Url = "u1", Shift = 3 });
            var related = await accessor.FindRelatedByFileName("ep1.mkv");
            Assert.Equal(2, related.Count);
            Assert.Equal(3, related.Single(r => r.Url == "u1").Shift);

            await accessor.RemoveRelated(new RelatedEntity { FileName = "ep1.mkv", Url = "u2" });
            Assert.Single(await accessor.FindRelatedByFileName("ep1.mkv"));
            await accessor.RemoveAllRelatedByFileName("ep1.mkv");
            Assert.Empty(await accessor.FindRelatedByFileName("ep1.mkv"));
        }
    }

    /// <summary>
    /// Both stores fix their files from the working directory on first use: open them once under a
    /// new temporary folder.
    /// </summary>
    [CollectionDefinition(Name)]
    public class TemporaryCacheDirectory
    {
        /// <summary>
        /// The name every [Collection] attribute in these tests uses; xUnit runs the tests of one
        /// collection one at a time.
        /// </summary>
        public const string Name = "Cache database";
        private static readonly object s_lock = new object();
        private static string s_path;

        /// <summary>
        /// Runs once per process under the lock; later calls return as soon as s_path is set. The
        /// class constructors are forced to run while the working directory points at the new
        /// folder, and the directory is restored in finally even if one of them throws.
        /// </summary>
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
