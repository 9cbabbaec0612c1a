/*
 * Handles auto-download rules. Deleting goes through RemoveDownloadRule. Fetching asks the sync
 * API for the latest records matching a rule's keyword and pairs them with that rule.
 */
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

        /// <summary>
        /// The returned task completes when the removal does, and any exception from it reaches the
        /// caller.
        /// </summary>
        public async Task DeleteRule(string ruleId) => await RemoveDownloadRule(ruleId);

        private async Task<KeyValuePair<AutoDownloadRule, List<ResourceInfo>>> FetchResourcesForRuleAsync(AutoDownloadRule rule)
        {
            // The keyword is sent with 1 and two nulls as the remaining arguments.
            var list = await syncApi.SyncGetLatestRecordsAsync(rule.Keyword, 1, null, null);

            // Pairing each list with its rule lets a caller that fetches for several rules tell
            // the results apart.
            return new KeyValuePair<AutoDownloadRule, List<ResourceInfo>>(rule, list);
        }
    }
}
