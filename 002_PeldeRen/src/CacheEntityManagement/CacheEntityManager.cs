/*
 * Creates the comment and third-party comment caches as directory-backed cache managers. Both use
 * one directory under the working directory, whose name comes from a string resource.
 */
using System;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Torlatro.Cache;
using Resources2;

namespace CacheEntityManagement
{
    internal class CacheEntityManager : ICacheEntityManager
    {
        private static readonly string CacheDirectory;
        /// <inheritdoc />
        public ICacheManager<CommentCacheEntity> CommentCacheManager { get; set; }

        /// <inheritdoc />
        public ICacheManager<ThirdPartyCommentCacheEntity> ThirdPartyCommentCacheManager { get; set; }

        static CacheEntityManager()
        {
            // Read once on first use of the type, so a later change of working directory does not
            // move the cache.
            CacheDirectory = System.IO.Path.Combine(Environment.CurrentDirectory, StringResources.GetString(6864));
        }

        public CacheEntityManager()
        {
            CommentCacheManager = new DirectoryCacheManager<CommentCacheEntity>(CacheDirectory);
            // Both managers get the same directory.
            ThirdPartyCommentCacheManager = new DirectoryCacheManager<ThirdPartyCommentCacheEntity>(CacheDirectory);
        }
    }
}
