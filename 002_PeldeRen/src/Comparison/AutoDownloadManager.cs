/*
 * Deletes an auto-download rule from the saved connection config and, when the user is not logged
 * out, from the server as well. Rule parsing is wrapped so that a failure yields an empty resource
 * list. SequenceComparer orders two sequences lexicographically by walking both enumerators in
 * step and comparing elements pairwise.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using IO.Swagger.Api;
using Zensatec.Entity.Model;
using Torlatro.Injection;
using QRCoder;
using AutoDownloadRule = Zensatec.Configuration.AutoDownloadRule;
using Torlatro.Log;
// ReSharper disable UnusedMember.Local
#pragma warning disable 4014

namespace 
AutoDownload
{
    /// <summary>
    /// 自动下载管理器
    /// </summary>
    internal partial class AutoDownloadManager : GeneralInjected, IAutoDownloadManager
    {
        public async Task RemoveDownloadRule(string ruleId)
        {
            Logger.Info("remove rule" + ruleId);
            // The rule is removed and saved locally before any sync, so it stays deleted even if
            // the server call fails; a null rule list skips the removal.
            GlobalConfig.Connection.Config.AutoDownloadRules?.RemoveAll(r => r.Id == ruleId);
            GlobalConfig.Connection.Save();
            if (UserManager.Status.LoginStatus != LoginStatus.LoggedOut)
            {
                await UserManager.WaitForStableLoginStatus();
                try
                {
                    // The finally block always pairs this with a false notification, so listeners
                    // see the sync end even when the delete throws.
                    RaiseSyncStateChanged(true, false);
                    await syncApi.SyncDeleteAutoDownloadRuleAsync(ruleId);
                }
                catch (Exception ex)
                {
                    // A failed sync is only logged, and the local deletion is not rolled back.
                    Logger.Warning(ex, "Sync on remove download rule failed.", "AutoDownload");
                }
                finally
                {
                    RaiseSyncStateChanged(false, false);
                }
            }
        }

        private async Task<KeyValuePair<AutoDownloadRule, List<ResourceInfo>>> ParseRuleSafely(AutoDownloadRule rule)
        {
            try
            {
                return await ParseOneRule(rule, false);
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "Parse rule failed.", "AutoDownload");
                // Pairing the rule with an empty list lets callers that process many rules keep
                // going after one fails.
                return new KeyValuePair<AutoDownloadRule, List<ResourceInfo>>(rule, new List<ResourceInfo>(0));
            }
        }
    }
}

//====
namespace Comparison
{
    class SequenceComparer<T> : IComparer<IEnumerable<T>>
    {
        private IComparer<T> elementComparer;

        public SequenceComparer() : this(Comparer<T>.Default) { }

        public SequenceComparer(IComparer<T> comparer) { elementComparer = comparer; }

        /// <summary>
        /// For example, [1,2] against [1,2,3] returns -1 because x runs out first, and [1,3]
        /// against [1,2,5] returns 1 from the second element.
        /// </summary>
        public int Compare(IEnumerable<T> x, IEnumerable<T> y)
        {
            using (var xEnumerator = x.GetEnumerator())
            using (var yEnumerator = y.GetEnumerator())
            {
                bool xHasNext, yHasNext;
                int result;
                do
                {
                    xHasNext = xEnumerator.MoveNext();
                    yHasNext = yEnumerator.MoveNext();
                    // Both sequences ending together with every pair equal means the sequences are
                    // equal.
                    if ((xHasNext || yHasNext) == false)
                        return 0;
                    if (xHasNext == false)
                        return -1;
                    if (yHasNext == false)
                        return 1;
                    result = elementComparer.Compare(xEnumerator.Current, yEnumerator.Current);
                } while (result == 0);
                return result;
            }
        }
    }
}
