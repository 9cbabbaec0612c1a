/*
 * Wrappers for syncing auto-download rules and fetching resource records. Syncing the rule list
 * sends only a body, updating sends the rule id as a query value plus the rule as the body, and
 * deleting sends only the id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public class SyncApi : ApiClient
    {
        public SyncApi(Configuration configuration = null) : base(configuration)
        {
        }

        public Task<AutoDownloadRuleListResponse> SyncSyncAutoDownloadRulesAsync(AutoDownloadRuleSyncRequest body) =>
            CallAsync<AutoDownloadRuleListResponse>(body: body);

        public Task<AutoDownloadRuleResponse> SyncUpdateAutoDownloadRuleAsync(string id, AutoDownloadRule body) =>
            CallAsync<AutoDownloadRuleResponse>(new { id }, body);

        public Task<ResponseBase> SyncDeleteAutoDownloadRuleAsync(string id) =>
            CallAsync<ResponseBase>(new { id });

        /// <summary>
        /// Unlike the other methods, this one returns a plain list of ResourceInfo rather than a
        /// response object.
        /// </summary>
        public Task<List<Zensatec.Entity.ServiceEntity.ResourceInfo>> SyncGetLatestRecordsAsync(string keyword, int page, int? subgroupId, int? typeId) =>
            CallAsync<List<Zensatec.Entity.ServiceEntity.ResourceInfo>>(new { keyword, page, subgroupId, typeId });
    }
}
