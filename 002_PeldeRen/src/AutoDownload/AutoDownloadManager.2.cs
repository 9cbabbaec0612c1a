using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using IO.Swagger.Api;
using Torlatro.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AutoDownload
{
    internal partial class AutoDownloadManager : Torlatro.Injection.GeneralInjected, IAutoDownloadManager
    {
        public AutoDownloadManager() : base()
        {

        }

        public async Task DeleteRule(string ruleId) => await syncApi.SyncDeleteAutoDownloadRuleAsync(ruleId);

        private async Task<Dictionary<AutoDownloadRule, List<ResourceInfo>>> ParseAllRules()
        {
            Logger.Info("Auto Download Try Start");
            // A null rule list counts as empty, giving an empty dictionary without calling the
            // service.
            var rules = GlobalConfig.Connection.Config.AutoDownloadRules ?? new List<AutoDownloadRule>(0);
            if (!rules.Any())
                return new Dictionary<AutoDownloadRule, List<ResourceInfo>>(0);

            // Only enabled rules are fetched, all requests at once; if any request fails, WhenAll
            // faults and no results are returned.
            var tasks = rules.Where(a => a.IsEnabled).Select(FetchResourcesForRuleAsync).ToArray();
            var res = await Task.WhenAll(tasks);

            // ToDictionary throws if two enabled rules are the same key, so duplicate rule objects
            // would fail the whole run.
            var dict = res.ToDictionary(a => a.Key, a => a.Value);

            return dict;
        }

        private async Task<KeyValuePair<AutoDownloadRule, List<ResourceInfo>>> FetchResourcesForRuleAsync(AutoDownloadRule rule)
        {
            // The keyword is sent with 1 and two nulls as the remaining arguments.
            var list = await syncApi.SyncGetLatestRecordsAsync(rule.Keyword, 1, null, null);

            return new KeyValuePair<AutoDownloadRule, List<ResourceInfo>>(rule, list);
        }
    }
}
