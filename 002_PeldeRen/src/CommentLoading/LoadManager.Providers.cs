/*
 * Loads danmaku comments for a video URL from third-party comment providers, with a cache keyed by
 * each provider's hash of the URL. GetDmFromAllProviders may answer from a fresh cache entry, or
 * fetches comments and stores any non-empty result, then reads the cache again for its return
 * value. GetRelatedComments resolves a provider for each related URL, drops URLs with no provider
 * and duplicate hashes, and runs those fetches concurrently.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Provider;
using Torlatro.DmEngine;

namespace CommentLoading
{
    internal partial class LoadManager : Torlatro.Injection.GeneralInjected, ILoadManager
    {
        public async Task<List<DmItem>> GetDmFromAllProviders(string url, ICommentProvider provider)
        {
            Torlatro.Log.Logger.Info("GetDmFromAllProviders: " + url);
            List<DmItem> comments;

            var cacheKey = provider.GetHash(url);
            // A blank hash gives an empty list, so nothing is fetched or cached under an empty
            // key.
            if (string.IsNullOrWhiteSpace(cacheKey))
            {
                return new List<DmItem>(0);
            }
            if (GlobalConfig.Connection.Config.PreferCache)
            {
                var cache = CacheService.ThirdPartyCommentCacheManager.QueryCache(cacheKey).FirstOrDefault();
                // A cached entry is used only if it has at least one comment and its last edit
                // time has not expired; otherwise a fresh fetch is tried.
                if (cache?.Comments != null && cache.Comments.Length != 0 && !IsCacheExpired(cache.LastEditTime))
                {
                    return new List<DmItem>(cache.Comments);
                }
            }

            try
            {
                // Providers flagged for proxy use are fetched through CommentManager instead of
                // being called directly.
                comments = ThirdPartyManager.IsProviderUseProxy(provider)
                   ? await CommentManager.GetExtComments(url)
                   : await provider.GetComments(url);

                // Empty or null results are not cached.
                if (comments != null && comments.Any())
                {
                    CacheService.ThirdPartyCommentCacheManager.AddCache(new Zensatec.ClientModel.Cache.ThirdPartyCommentCacheEntity
                    {
                        Key = cacheKey,
                        Comments = comments.ToArray()
                    });
                }

            }
            catch (Exception e)
            {
                Torlatro.Log.Logger.Warning(e);
            }

            // The return value comes from this cache lookup, with no expiry check, so after a
            // failed or empty fetch any entry already stored under the key is still returned.
            var com =
                CacheService.ThirdPartyCommentCacheManager.QueryCache(cacheKey).FirstOrDefault();
            comments = com?.Comments == null ? new List<DmItem>() : new List<DmItem>(com.Comments);
            return comments;
        }

        public async Task<List<DmItem>> GetRelatedComments(IEnumerable<RelatedItem> relateds)
        {
            // Fetches run in parallel and add items concurrently, so a thread-safe bag is needed.
            var dmItems = new ConcurrentBag<DmItem>();
            var list = relateds.ToList();
            if (list.Count != 0)
            {
                // Items are grouped by provider hash and only the first of each group is kept, so
                // two URLs with the same hash are fetched once.
                await Task.WhenAll(
                    list.Select(a => new
                    {
                        itm = a,
                        provider = PeldeRen.ClientLibrary.Provider.CommentProviderFactory.GetProviderFromUrl(a.Url)
                    })
                    .Where(a => a.provider != null)
                    .Select(a => new
                    {
                        dmProvider = a.provider,
                        url = a.itm.Url,
                        hash = a.provider.GetHash(a.itm.Url),
                        offset = a.itm.Shift
                    })
                    .GroupBy(a => a.hash)
                    .Select(a => a.First())
                    .Select(async a =>
                    {
                        // Each fetch catches its own errors, so one failing provider does not fail
                        // the whole WhenAll.
                        try
                        {
                            var comments = await GetDmFromAllProviders(a.url, a.dmProvider);
                            foreach (var comment in comments)
                            {
                                dmItems.Add(comment);
                            }
                        }
                        catch (Exception e)
                        {
                            Torlatro.Log.Logger.Error(e);
                        }
                    }));
            }

            // Item order comes from the bag, not from the input order.
            return dmItems.ToList();
        }
    }
}
