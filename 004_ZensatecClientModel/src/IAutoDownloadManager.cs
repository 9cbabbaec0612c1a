/*
 * Declares rule-based automatic downloading. Rules are parsed into lists of matched resources, and
 * a rule with its list can then be downloaded. Rules are added, updated, deleted and synchronized,
 * and events report changes in sync state and newly added rules.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using JetBrains.Annotations;

namespace Zensatec.ClientModel
{
    public interface IAutoDownloadManager
    {
        Task<Dictionary<AutoDownloadRule, List<ResourceInfo>>> ParseAllRules();
        Task<int> DownloadRule(AutoDownloadRule rule, List<ResourceInfo> resourceInfos);

        /// <summary>
        /// logDetails defaults to false, so detailed logging happens only when the caller asks for
        /// it.
        /// </summary>
        Task<KeyValuePair<AutoDownloadRule, List<ResourceInfo>>> ParseOneRule(AutoDownloadRule rule,
            bool logDetails = false);

        Task<ResourceList> PreviewResults(string keyword, int? subgroupId = null, int? typeId = null);
        Task SyncAllRules();
        Task UpdateRule(AutoDownloadRule localRule);
        Task DeleteRule(string ruleId);
        Task AddRule(AutoDownloadRule localRule);
        /// <summary>
        /// The duplicate policy and the size limit are arguments rather than rule fields, so any
        /// set of resources can be filtered outside a rule.
        /// </summary>
        ResourceInfo[] FilterResources(IEnumerable<ResourceInfo> resources, bool chooseNewerIfDuplicate, int limitFileSize, bool logDetails = false);
        Task AddRemoteTask(string torrentPath, int engineIndex);
        event EventHandler<SyncStateChangedEventArgs> SyncStateChanged;
        bool IsSynchronizing { get; }

        event EventHandler<AutoDownloadRuleAddedEventArgs> RuleAdded;
    }
}
