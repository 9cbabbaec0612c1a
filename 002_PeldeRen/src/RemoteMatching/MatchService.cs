/*
 * Resolves video files to episode matches and related links by combining a remote match, related
 * and search service with local match and related caches and a library. GetMatches fills in the
 * file size and, when missing, a hash (MD5 of at most the first 16 MiB). It then hands off to
 * GetMatchesForVideo, which merges the service answer with a cached match found by hash, or else
 * by file name. AddOrUpdateMatch writes a chosen match to the cache and library and can post it to
 * the server. GetRelateds serves cached related items or fetches them through the cached match's
 * episode id and stores them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using CacheMappingExtensions;
using Zensatec.Cache.Accessor;
using Zensatec.Cache.Entity;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using IO.Swagger.Api;
using Zensatec.Entity.Model;
using Torlatro.Injection;
using Torlatro.Log;
using MatchResult = Zensatec.Entity.ServiceEntity.MatchResult;
using RelatedItem = Zensatec.Entity.ServiceEntity.RelatedItem;

namespace RemoteMatching
{
    internal class MatchService : GeneralInjected, IMatchManager
    {
        /// <summary>
        /// Backing fields for the injected properties; they stay null until set, and the match,
        /// related and post methods read them without null checks.
        /// </summary>
        private IMatchCacheAccessor matchCache;
        private IRelatedCacheAccessor relatedCache;
        private ILibraryManager library;

        [Inject]
        public IMatchCacheAccessor MatchCache
        {
            get =>  matchCache;
            set =>  matchCache = value;
        }

        [Inject]
        public IRelatedCacheAccessor RelatedCache
        {
            get =>  relatedCache;
            set =>  relatedCache = value;
        }

        [Inject]
        public ILibraryManager Library
        {
            get =>  library;
            set =>  library = value;
        }

        /// <summary>
        /// API clients start from the default client configuration; every call goes through the
        /// getters, so a client replaced by a setter is used from then on.
        /// </summary>
        private IMatchApi matchApi = new MatchApi(IO.Swagger.Client.Configuration.Default);
        private IRelatedApi relatedApi = new RelatedApi(IO.Swagger.Client.Configuration.Default);
        private ISearchApi searchApi = new SearchApi(IO.Swagger.Client.Configuration.Default);

        public IMatchApi GetMatchApi()
        {
            return  matchApi;
        }

        public void SetMatchApi(IMatchApi a)
        {
            matchApi = a;
        }

        public IRelatedApi GetRelatedApi()
        {
            return  relatedApi;
        }

        public void SetRelatedApi(IRelatedApi a)
        {
            relatedApi = a;
        }

        public ISearchApi GetSearchApi()
        {
            return  searchApi;
        }

        public void SetSearchApi(ISearchApi a)
        {
            searchApi = a;
        }

        /// <summary>
        /// Returns an empty list for null input; otherwise fileInfo is mutated (size and hash)
        /// before any source is consulted.
        /// </summary>
        public async Task<List<MatchResult>> GetMatches(FileInformation fileInfo, bool useCache = true, bool useService = true, ServiceForceMatchMode mode = default(ServiceForceMatchMode), bool preferCache = false)
        {
            if (fileInfo == null)
            {
                return new List<MatchResult>(0);
            }

            // Reads the length from disk on every call, so a missing file throws here and the
            // exception reaches the caller; ComputeFileHash depends on this size being set first.
            fileInfo.FileSize = new FileInfo(fileInfo.FilePath).Length;
            // An existing hash is kept as is, even if the file content has changed since it was
            // computed.
            if (string.IsNullOrWhiteSpace(fileInfo.Hash))
            {
                fileInfo.Hash = await ComputeFileHash(fileInfo);
            }

            // Size and hash are still written to fileInfo when both sources are switched off.
            if (!useService && !useCache)
            {
                return new List<MatchResult>();
            }

            return await GetMatchesForVideo(fileInfo.ToVideoInformation(), useCache, useService, mode, preferCache);
        }

        private async Task<List<MatchResult>> GetMatchesForVideo(VideoInformation videoInfo, bool useCache, bool useService, ServiceForceMatchMode mode, bool preferCache)
        {
            // Stays empty when the service is disabled or its call fails, so the cache logic below
            // still runs.
            List<MatchResult> list = new List<MatchResult>(0);
            if (useService)
            {
                try
                {
                    // The mode is cast to MatchMode, so the two enums must share numeric values.
                    MatchResponseV2 matchResponseV = await GetMatchApi().MatchMatchAsyncAsync(new MatchRequest
                    {
                        fileHash = videoInfo.Hash,
                        fileName = videoInfo.FileName,
                        fileSize = videoInfo.FileSize,
                        videoDuration = videoInfo.VideoLength,
                        matchMode = (MatchMode)mode
                    });
                    // A null response or null matches collection yields an empty list; episode ids
                    // are turned into strings for the cache model.
                    list = matchResponseV?.matches?.Select((MatchResultV2 m)=> new MatchResult {AnimeTitle = m.animeTitle,EpisodeId = m.episodeId.ToString(),EpisodeTitle = m.episodeTitle, Shift = m.shift,Type = (int)m.type}).ToList() ?? new List<MatchResult>(0);
                }
                catch (Exception ex)
                {
                    Logger.Warning(ex, "GetMatch", "UrlMetadataProvider");
                }
            }

            if (!useCache)
            {
                return list;
            }

            MatchResult cachedMatch = null;
            // The name lookup runs only when nothing is cached for the hash, so a hash hit always
            // wins over a name hit.
            MatchEntity matchEntity = await MatchCache.FindMatchByHash(videoInfo.Hash);
            if (matchEntity != null)
            {
                cachedMatch = EntityMappers.ToMatchResult(matchEntity);
                // A cached empty match is returned alone and overrides whatever the service
                // returned.
                if (cachedMatch.IsEmptyMatch())
                {
                    return new List<MatchResult> {cachedMatch};
                }
            }
            else
            {
                matchEntity = await MatchCache.FindMatchByName(videoInfo.FileName);
                if (matchEntity != null)
                {
                    cachedMatch = EntityMappers.ToMatchResult(matchEntity);
                    if (cachedMatch.IsEmptyMatch())
                    {
                        return new List<MatchResult> {cachedMatch};
                    }
                }
            }

            // Merge rules: no cache, no service results gives empty; a cached match is returned
            // when the service gave zero or several results (e.g. 3 service results plus a cached
            // one gives just the cached one); exactly one of each picks by preferCache; with no
            // cache hit the service list is returned unchanged.
            if (list.Count == 0 && cachedMatch == null)
            {
                return new List<MatchResult>(0);
            }

            if (list.Count != 1 && cachedMatch != null)
            {
                return new List<MatchResult> {cachedMatch};
            }

            if (list.Count == 1 && cachedMatch != null)
            {
                return ((!preferCache) ? new List<MatchResult> {list.First()} : new List<MatchResult> {cachedMatch});
            }

            return list;
        }

        /// <summary>
        /// Returns true only when the match was posted and the server reported success; a
        /// successful local update alone yields false.
        /// </summary>
        public async Task<bool> AddOrUpdateMatch(MatchResult match, FileInformation fileInfo, bool postToServer = false)
        {
            if (fileInfo == null || string.IsNullOrWhiteSpace(fileInfo.FilePath))
            {
                return false;
            }

            bool result = false;
            try
            {
                // Cache writes happen only for a null hash or a 32-character one, which is the
                // length ComputeFileHash produces; other hashes skip straight to the server step.
                if (fileInfo.Hash == null || fileInfo.Hash.Length == 32)
                {
                    // Cache-only lookup; as a side effect GetMatches fills in a null hash, so the
                    // library update below then runs too.
                    MatchResult currentMatch = (await GetMatches(fileInfo, true, false)).FirstOrDefault();
                    // When the stored match differs from the new one, related items cached for the
                    // file are dropped before the new match is saved.
                    if (currentMatch != null && !currentMatch.Equals(match))
                    {
                        await EntityMappers.RemoveRelatedAsync(RelatedCache, fileInfo);
                    }

                    await MatchCache.AddOrUpdate(EntityMappers.ToMatchEntity(match, fileInfo));
                }

                if (!string.IsNullOrWhiteSpace(fileInfo.Hash) && fileInfo.Hash.Length == 32)
                {
                    await Library.UpdateMatch(fileInfo.Hash, match);
                }

                // Only a non-empty, normal match is sent to the server.
                bool isNormalMatch = match != null && !match.IsEmptyMatch() && match.IsNormalMatch();
                if (isNormalMatch && postToServer)
                {
                    // A non-numeric episode id throws here; the outer catch logs it and the method
                    // returns false.
                    long episodeId = long.Parse(match.EpisodeId);
                    UserAddMatchRequest userAddMatchRequest = new UserAddMatchRequest();
                    userAddMatchRequest.episodeId = episodeId;
                    userAddMatchRequest.fileName = Path.GetFileName(fileInfo.FilePath);
                    userAddMatchRequest.hash = fileInfo.Hash;
                    UserAddMatchResponse matchResponse = await GetMatchApi().MatchAddMatchAsync(episodeId, userAddMatchRequest);
                    if (!matchResponse.success)
                    {
                        Logger.Warning(new Exception(matchResponse.errorMessage), "AddOrUpdateMatch", "UrlMetadataProvider");
                    }

                    result = matchResponse.success;
                }
            }
            catch (Exception ex2)
            {
                Logger.Warning(ex2, "AddOrUpdateMatch", "UrlMetadataProvider");
            }

            return result;
        }

        /// <summary>
        /// Does not read or write the caches, and service exceptions are not caught here.
        /// </summary>
        public async Task<List<RelatedItem>> GetRelatedsFromMatch(MatchResult match)
        {
            if (!match.IsNormalMatch())
            {
                return new List<RelatedItem>(0);
            }

            RelatedResponseV2 relatedResponseV = await GetRelatedApi().RelatedGetRealtedAsyncAsync(long.Parse(match.EpisodeId));
            // The service gives no provider, so Provider is set to an empty string.
            return relatedResponseV?.relateds?.Select((RelatedItemV2 r)=> new RelatedItem{Provider = string.Empty, Url = r.url,Shift = (float)r.shift}).ToList() ?? new List<RelatedItem>(0);
        }

        public async Task<List<RelatedItem>> GetRelateds(FileInformation fileInfo, bool readCache = true)
        {
            List<RelatedItem> list = new List<RelatedItem>();
            if (readCache)
            {
                List<RelatedItem> cachedRelateds = await EntityMappers.FindRelatedItemsAsync(RelatedCache, fileInfo);
                list.AddRange(cachedRelateds);
            }

            // Any cached related item stops the service lookup.
            if (list.Any())
            {
                return list;
            }

            // Unlike GetMatchesForVideo, an empty match found by hash is not returned early; it is
            // filtered by the IsNormalMatch check below.
            MatchEntity matchEntity = await MatchCache.FindMatchByHash(fileInfo.Hash);
            MatchResult match = EntityMappers.ToMatchResult(matchEntity);
            if (match == null)
            {
                matchEntity = await MatchCache.FindMatchByName(fileInfo.ToVideoInformation().FileName);
                match = EntityMappers.ToMatchResult(matchEntity);
                if (match == null || match.IsEmptyMatch())
                {
                    return list;
                }
            }

            // Only normal matches carry an episode id that can be parsed for the related lookup.
            if (!match.IsNormalMatch())
            {
                return list;
            }

            try
            {
                RelatedResponseV2 relatedResponseV = await GetRelatedApi().RelatedGetRealtedAsyncAsync(long.Parse(match.EpisodeId));
                RelatedItem[] relateds = relatedResponseV?.relateds.Select((RelatedItemV2 r)=> new RelatedItem{Provider = string.Empty, Url = r.url,Shift = (float)r.shift}).ToArray() ?? new RelatedItem[0];
                if (relateds.Any())
                {
                    // New items are stored first, and the list is then re-read from the cache so
                    // the result reflects what the cache holds for this file.
                    await RelatedCache.AddRelated(relateds.Select((RelatedItem ri)=> EntityMappers.ToRelatedEntity(ri, fileInfo)).ToArray());
                    list = await EntityMappers.FindRelatedItemsAsync(RelatedCache, fileInfo);
                }
            }
            catch { }

            return list;
        }

        /// <summary>
        /// The related item is cached locally before the match check, so it stays cached even when
        /// the method returns false.
        /// </summary>
        public async Task<bool> PostRelated(string filePath, string provider, string url, float shift = 0f)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return false;
            }

            FileInformation fileInformation = new FileInformation();
            fileInformation.FilePath = filePath;
            FileInformation fileInfo = fileInformation;
            try
            {
                IRelatedCacheAccessor relatedCacheAccessor = RelatedCache;
                RelatedEntity[] newRelateds = new RelatedEntity[1] {EntityMappers.ToRelatedEntity(new RelatedItem
                {
                    Provider = provider,
                    Url = url,
                    Shift = shift
                }, fileInfo) };
                await relatedCacheAccessor.AddRelated(newRelateds);
                // The match is looked up by file name only, since this FileInformation carries no
                // hash.
                MatchEntity matchEntity = await MatchCache.FindMatchByName(fileInfo.ToVideoInformation().FileName);
                MatchResult match = EntityMappers.ToMatchResult(matchEntity);
                if (match == null || !match.IsNormalMatch())
                {
                    return false;
                }

                long episodeId = long.Parse(match.EpisodeId);
                UserAddRelatedRequest userAddRelatedRequest = new UserAddRelatedRequest();
                userAddRelatedRequest.episodeId = episodeId;
                userAddRelatedRequest.url = url;
                userAddRelatedRequest.shift = shift;
                UserAddRelatedResponse userAddRelatedResponse = await GetRelatedApi().RelatedAddRelatedAsync(episodeId, userAddRelatedRequest);
                return userAddRelatedResponse.success;
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "PostRelated", "UrlMetadataProvider");
                return false;
            }
        }

        /// <summary>
        /// A non-numeric episode id returns false without contacting the server.
        /// </summary>
        public async Task<bool> DownVoteRelated(string episodeId, string url)
        {
            try
            {
                if (long.TryParse(episodeId, out long eid))
                {
                    UserDeleteRelatedResponse userDeleteRelatedResponse = await GetRelatedApi().RelatedDeleteRelatedAsync(eid, url);
                    return userDeleteRelatedResponse.success;
                }
            }
            catch (Exception ex2)
            {
                Logger.Warning(ex2, "DownVoteRelated", "UrlMetadataProvider");
            }

            return false;
        }

        /// <summary>
        /// Search calls pass straight through; their exceptions reach the caller.
        /// </summary>
        public async Task<SearchEpisodesResponse> SearchAll(string anime, string episode)
        {
            return await GetSearchApi().SearchSearchEpisodesAsyncAsync(anime, episode);
        }

        public async Task<SearchAnimeResponse> SearchAnime(string anime)
        {
            return await GetSearchApi().SearchSearchAnimeAsyncAsync(anime, null);
        }

        public async Task<SearchAdvancedConfigResponse> GetSearchAdvancedConfig()
        {
            return await GetSearchApi().SearchGetSearchAdvConfigAsync();
        }

        public async Task<SearchBangumiResponse> SearchAdvanced(string keyword, int? type, string tags, int? year, int? month, int? minRate, int? maxRate, bool? restricted, int? sort)
        {
            return await GetSearchApi().SearchSearchAdvancedAsync(keyword, type, tags, year, month, minRate, maxRate, restricted, sort);
        }

        private async Task<string> ComputeFileHash(FileInformation fileInfo)
        {
            // Hashes at most 16777216 bytes (16 MiB): a 100 MB file uses its first 16 MiB, a 5 MB
            // file is hashed whole. FileSize must already be set.
            long num = Math.Min(fileInfo.FileSize, 16777216L);
            byte[] fileByte = new byte[num];
            using (FileStream fs = new FileStream(fileInfo.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                await fs.ReadAsync(fileByte, 0, fileByte.Length);
            }

            byte[] hash = new MD5CryptoServiceProvider().ComputeHash(fileByte);
            StringBuilder stringBuilder = new StringBuilder(32);
            byte[] array = hash;
            // Each byte becomes two lowercase hex digits, so the 16-byte MD5 gives the
            // 32-character string that AddOrUpdateMatch checks for.
            foreach (byte b in array)
            {
                stringBuilder.AppendFormat("{0:x2}", b);
            }

            return stringBuilder.ToString();
        }
    }
}
