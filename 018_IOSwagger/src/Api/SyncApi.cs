using System.Collections.Generic;
using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public class SyncApi
    {
        private readonly ApiClient apiClient;

        public SyncApi(Configuration configuration = null)
        {
            apiClient = new ApiClient("Sync", configuration);
        }

        public Task<AutoDownloadRuleListResponse> SyncSyncAutoDownloadRulesAsync(AutoDownloadRuleSyncRequest body) =>
            apiClient.CallAsync<AutoDownloadRuleListResponse>(body: body);

        public Task<AutoDownloadRuleResponse> SyncUpdateAutoDownloadRuleAsync(string id, AutoDownloadRule body) =>
            apiClient.CallAsync<AutoDownloadRuleResponse>(new { id }, body);

        public Task<ResponseBase> SyncDeleteAutoDownloadRuleAsync(string id) =>
            apiClient.CallAsync<ResponseBase>(new { id });

        public Task<List<Zensatec.Entity.ServiceEntity.ResourceInfo>> SyncGetLatestRecordsAsync(string keyword, int page, int? subgroupId, int? typeId) =>
            apiClient.CallAsync<List<Zensatec.Entity.ServiceEntity.ResourceInfo>>(new { keyword, page, subgroupId, typeId });
    }
}
