/*
 * Contract for matching a FileInformation to episodes, for reading, posting and down-voting
 * related comment sources, and for the service's episode, anime and advanced searches; MatchResult
 * and RelatedItem are aliases into the service entity namespace.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zensatec.Entity.Model;
using MatchResult = Zensatec.Entity.ServiceEntity.MatchResult;
using RelatedItem = Zensatec.Entity.ServiceEntity.RelatedItem;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// Matches files to episodes, through the cache and the service, and keeps related comment
    /// sources.
    /// </summary>
    public interface IMatchManager
    {
        /// <summary>
        /// By default both the cache and the service are consulted, and mode is the zero value of
        /// ServiceForceMatchMode.
        /// </summary>
        Task<List<MatchResult>> GetMatches(FileInformation fileInfo, bool useCache = true, bool useService = true, ServiceForceMatchMode mode = default(ServiceForceMatchMode), bool preferCache = false);

        Task<bool> AddOrUpdateMatch(MatchResult match, FileInformation fileInfo, bool postToServer = false);

        Task<List<RelatedItem>> GetRelateds(FileInformation fileInfo, bool readCache = true);

        Task<List<RelatedItem>> GetRelatedsFromMatch(MatchResult match);

        Task<bool> PostRelated(string filePath, string provider, string url, float shift = 0f);

        Task<bool> DownVoteRelated(string episodeId, string url);

        Task<SearchEpisodesResponse> SearchAll(string anime, string episode);

        Task<SearchAnimeResponse> SearchAnime(string anime);

        Task<SearchAdvancedConfigResponse> GetSearchAdvancedConfig();

        /// <summary>
        /// Every filter except keyword is nullable, so each one may be left unset.
        /// </summary>
        Task<SearchBangumiResponse> SearchAdvanced(string keyword, int? type, string tags, int? year, int? month, int? minRate, int? maxRate, bool? restricted, int? sort);
    }
}
