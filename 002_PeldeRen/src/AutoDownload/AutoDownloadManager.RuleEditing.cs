/*
 * Keeps auto-download rules in the saved connection config and pushes each added or edited rule to
 * a remote sync API. Local changes are saved before any upload, so they persist even if the upload
 * fails or the user is logged out. Sync-state notifications bracket each upload attempt.
 */
using System;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Torlatro.Injection;
using Torlatro.Log;
using RemoteAutoDownloadRule = Zensatec.Entity.Model.AutoDownloadRule;

namespace AutoDownload
{
    internal partial class AutoDownloadManager : GeneralInjected, IAutoDownloadManager
    {
        /// <summary>
        /// The rule is saved, then synced, then RuleAdded is raised. Upload errors are only logged,
        /// so listeners are still notified after a failed upload.
        /// </summary>
        public async Task AppendAutoDownloadRule(AutoDownloadRule localRule)
        {
            GlobalConfig.Connection.Config.AutoDownloadRules.Add(localRule);
            GlobalConfig.Connection.Save();
            await this.SyncAutoDownloadRule(localRule);
            RuleAdded?.Invoke(this, new AutoDownloadRuleAddedEventArgs(localRule));
        }

        public async Task EditAutoDownloadRule(AutoDownloadRule localRule)
        {
            // A rule with the same Id must already exist. If FindIndex returns -1, RemoveAt throws
            // and nothing is saved.
            var index = GlobalConfig.Connection.Config.AutoDownloadRules.FindIndex(r => r.Id == localRule.Id);
            Logger.Info($"编辑了规则，ID={localRule.Id}, Description={localRule.Description}");
            // Removing and inserting at the same index keeps the rule's place in the list.
            GlobalConfig.Connection.Config.AutoDownloadRules.RemoveAt(index);
            GlobalConfig.Connection.Config.AutoDownloadRules.Insert(index, localRule);
            GlobalConfig.Connection.Save();

            await this.SyncAutoDownloadRule(localRule);
        }

        public async Task SyncAutoDownloadRule(AutoDownloadRule localRule)
        {
            // When logged out, the rule stays local only; otherwise the code waits for the login
            // status to settle first.
            if (UserManager.Status.LoginStatus == LoginStatus.LoggedOut) return;
            await UserManager.WaitForStableLoginStatus();
            // Copies each local field into the remote entity shape, keyed by the same id.
            var remoteRule = new RemoteAutoDownloadRule
            {
                id = localRule.Id,
                version = localRule.Version,
                autoStart = localRule.AutoStart,
                chooseNewerIfDuplicate = localRule.ChooseNewerIfDuplicate,
                createdTime = localRule.CreatedTime,
                description = localRule.Description,
                keyword = localRule.Keyword,
                limitFileSize = localRule.LimitFileSize,
                startTime = localRule.StartTime,
                maxCount = localRule.MaxCount,
                subgroupId = localRule.SubgroupId,
                subgroupName = localRule.SubgroupName,
                typeId = localRule.TypeId,
                typeName = localRule.TypeName,
                isShared = localRule.IsShared
            };

            try
            {
                // The finally block reports the end of the sync even when the upload throws.
                RaiseSyncStateChanged(true, false);
                await syncApi.SyncUpdateAutoDownloadRuleAsync(remoteRule.id, remoteRule);
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so callers carry on as if the sync succeeded.
                Logger.Warning(e, "规则同步出错", "SyncAutoDownloadRule", 574);
            }
            finally
            {
                RaiseSyncStateChanged(false, false);
            }
        }
    }
}
