/*
 * Reconciles the locally stored auto-download rules with the server's copy. SyncAutoDownloadRules
 * sends the local rule ids and merges newer remote rules into the local list by version. It then
 * drops the ids the server reports as removed, saves the configuration, and pushes each local rule
 * that the server lacks or holds an older version of through SyncAutoDownloadRule.
 * RaiseSyncStateChanged is raised with true before the request and with false on every exit after
 * it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using IO.Swagger.Api;
using Zensatec.Entity.Model;
using Torlatro.Injection;
using Torlatro.Log;

namespace AutoDownload
{
    internal partial class AutoDownloadManager : GeneralInjected, IAutoDownloadManager
    {
        /// <summary>
        /// 从本地设备和服务器试图同步下载规则设置
        /// </summary>
        /// <returns></returns>
        public async Task SyncAutoDownloadRules()
        {
            // Only a logged-out status returns here; any other status waits below until the login
            // state settles.
            if (UserManager.Status.LoginStatus == LoginStatus.LoggedOut)
            {
                Logger.Info("Login status is not succeed, will cancel.");
                return;
            }

            await UserManager.WaitForStableLoginStatus();

            Logger.Info("Start to sync auto download.");
            var localRules = GlobalConfig.Connection.Config.AutoDownloadRules ?? new List<Zensatec.Configuration.AutoDownloadRule>(0);
            List<Zensatec.Entity.Model.AutoDownloadRule> remoteRules;
            var removedRuleIds = new List<string>();
            //获取服务器下载规则
            try
            {
                RaiseSyncStateChanged(true, true);
                var response = await syncApi.SyncSyncAutoDownloadRulesAsync(
                    new AutoDownloadRuleSyncRequest
                    {
                        currentRuleIds = localRules.Select(q => q.Id).ToArray(),
                    });
                // When success is false, this resets the sync state raised above and returns;
                // the exception path does the same.
                if (!response.success)
                {
                    RaiseSyncStateChanged(false, true);
                    return;
                }
                // Missing rule or removal arrays in the response become empty lists, so the loops
                // below need no null checks.
                remoteRules = response?.rules?.ToList() ?? new List<Zensatec.Entity.Model.AutoDownloadRule>(0);
                removedRuleIds = response?.removedRuleIds?.ToList() ?? new List<string>(0);
            }
            catch (Exception e)
            {
                Logger.Warning(e, "AutoDownloadRuleSyncError", "ConnectionError");
                RaiseSyncStateChanged(false, true);
                return;
            }

            foreach (var rule in localRules)
            {
                // Unversioned local rules get the current UTC time as digits in year, month, day,
                // hour, minute and second order, read as one long. Later times therefore give
                // larger versions, which marks these rules as newer than older remote copies.
                if (rule.Version != 0) continue;
                rule.Version = long.Parse(DateTime.UtcNow.ToString("yyyyMMddHHmmss"), CultureInfo.InvariantCulture);
            }

            //更新规则
            foreach (var remoteRule in remoteRules)
            {
                var rule = localRules.Find(q => q.Id == remoteRule.id);
                if (rule == null)
                {
                    // A rule known only to the server starts at version 0, so any positive remote
                    // version overwrites it. Folder and IsEnabled are never copied from the server
                    // and keep their local values.
                    rule = new Zensatec.Configuration.AutoDownloadRule
                    {
                        Id = remoteRule.id,
                    };
                    rule.Version = 0;
                    rule.Folder = string.Empty;
                    rule.IsEnabled = false;
                    localRules.Add(rule);
                }
                // Ties keep the local copy; with local 5 and remote 5 nothing is copied.
                if (rule.Version >= remoteRule.version) continue;

                rule.Version = remoteRule.version;
                rule.AutoStart = remoteRule.autoStart;
                rule.ChooseNewerIfDuplicate = remoteRule.chooseNewerIfDuplicate;
                rule.CreatedTime = remoteRule.createdTime;
                rule.Description = remoteRule.description;
                rule.Keyword = remoteRule.keyword;
                rule.LimitFileSize = remoteRule.limitFileSize;
                rule.MaxCount = remoteRule.maxCount;
                rule.StartTime = remoteRule.startTime;
                rule.SubgroupId = remoteRule.subgroupId;
                rule.SubgroupName = remoteRule.subgroupName;
                rule.TypeId = remoteRule.typeId;
                rule.TypeName = remoteRule.typeName;
                rule.IsShared = remoteRule.isShared;
            }

            // Removal runs after the merge, so an id that is both returned and listed as removed
            // ends up gone.
            localRules.RemoveAll(q => removedRuleIds.Contains(q.Id));
            GlobalConfig.Connection.Config.AutoDownloadRules = localRules;
            GlobalConfig.Connection.Save();
            foreach (var rule in localRules)
            {
                var remoteRule = remoteRules.Find(q => q.id == rule.Id);
                // Rules just copied from the server have equal versions and are skipped. Only
                // rules unknown remotely or with a larger local version, such as freshly stamped
                // ones, are pushed.
                if (remoteRule != null && rule.Version <= remoteRule.version) continue;
                await SyncAutoDownloadRule(rule);
            }

            // Clears the sync state raised before the request, as the failure paths do.
            RaiseSyncStateChanged(false, true);
        }
    }
}
