/*
 * Turns the user's auto-download rules into filtered lists of published resources and hands each
 * resource to the download task queue, keeping rule storage in step with the remote service when
 * the user manager allows it. ParseAllRules walks every stored rule through ParseOneRule, which
 * previews the keyword's results and passes them through FilterResources. The filter can drop
 * duplicates, drop files over a size limit and always sorts newest first. DownloadRule then queues
 * each chosen resource one at a time. SyncStateChanged brackets the parse pass, and RuleAdded
 * fires once a new rule is stored locally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using Torlatro.Log;
using Resources2;

namespace AutoDownload
{
    internal partial class AutoDownloadManager : Torlatro.Injection.GeneralInjected, IAutoDownloadManager
    {
        /// <summary>
        /// Swagger sync client built on the shared default client configuration.
        /// </summary>
        private readonly IO.Swagger.Api.SyncApi syncApi = new IO.Swagger.Api.SyncApi(IO.Swagger.Client.Configuration.Default);

        [Torlatro.Injection.Inject]
        public IUserManager UserManager { get; set; }

        public event EventHandler<SyncStateChangedEventArgs> SyncStateChanged;
        public event EventHandler<AutoDownloadRuleAddedEventArgs> RuleAdded;
        public bool IsSynchronizing { get; private set; }

        /// <summary>
        /// The property is set before the event is raised, so handlers that read IsSynchronizing
        /// see the new value.
        /// </summary>
        private void RaiseSyncStateChanged(bool isSynchronizing, bool flag = false)
        {
            IsSynchronizing = isSynchronizing;
            SyncStateChanged?.Invoke(this, new SyncStateChangedEventArgs(isSynchronizing, flag));
        }

        /// <summary>
        /// Signals synchronizing on entry and not synchronizing after the loop. A rule whose parse
        /// throws is logged and left out of the result instead of ending the pass. A rule equal to
        /// one already added makes Dictionary.Add throw, and that failure is caught and logged the
        /// same way.
        /// </summary>
        public async Task<Dictionary<AutoDownloadRule, List<ResourceInfo>>> ParseAllRules()
        {
            var collection = new Dictionary<AutoDownloadRule, List<ResourceInfo>>();
            this.RaiseSyncStateChanged(true);
            foreach (var autoDownloadRule in this.UserManager.GetAllRules())
            {
                try
                {
                    var keyValuePair = await this.ParseOneRule(autoDownloadRule);
                    collection.Add(keyValuePair.Key, keyValuePair.Value);
                }
                catch (Exception e)
                {
                    Logger.Warning(e);
                }
            }
            this.RaiseSyncStateChanged(false);
            return collection;
        }

        public async Task<KeyValuePair<AutoDownloadRule, List<ResourceInfo>>> ParseOneRule(
            AutoDownloadRule rule,
            bool logDetails = false)
        {
            Logger.Info(Resources2.StringResources.GetString(47506) + rule.Keyword);
            // The two null arguments are passed unchanged to PreviewResults; only the rule keyword
            // narrows the preview.
            ResourceList resourceList = await this.PreviewResults(rule.Keyword, null, null);
            // Extra resources go after the main ones, newest first among themselves.
            // FilterResources re-sorts the whole list anyway, so this order only matters to its
            // duplicate grouping.
            resourceList.Resources = resourceList.Resources.Concat(resourceList.ExtraResources.OrderByDescending<ResourceInfo, DateTime>(n => n.PublishDateTime)).ToArray();
            Logger.Info(Resources2.StringResources.GetString(47804));
            ResourceInfo[] resources = this.FilterResources(resourceList.Resources, rule.ChooseNewerIfDuplicate, rule.LimitFileSize, logDetails);
            return new KeyValuePair<AutoDownloadRule, List<ResourceInfo>>(rule, resources.ToList());
        }

        /// <summary>
        /// Returns how many resources were queued, counting a resource only when
        /// AddAutoDownloadTask reports more than zero tasks. A failing resource is logged and
        /// skipped, so one bad entry does not stop the rest.
        /// </summary>
        public async Task<int> DownloadRule(AutoDownloadRule rule, List<ResourceInfo> resourceInfos)
        {
            List<string> magnets = new List<string>();
            // The directory carries over between loop passes rather than resetting per resource.
            DirectoryInfo directory = new DirectoryInfo(rule.Folder);
            Logger.Info(Resources2.StringResources.GetString(48828) + rule.Keyword + Resources2.StringResources.GetString(48852) + directory.FullName);
            foreach (ResourceInfo resourceInfo in resourceInfos)
            {
                if (resourceInfo.SubgroupName != null)
                {
                    // When the current folder name does not already contain the subgroup name, the
                    // target becomes rule.Folder joined with the subgroup. For example, Folder
                    // "D:\A" with subgroup "X" gives "D:\A\X". A later resource with the same
                    // subgroup, or with none, keeps using "D:\A\X".
                    if (!directory.Name.Contains(resourceInfo.SubgroupName))
                    {
                        directory = new DirectoryInfo(Path.Combine(new string[]
                        {
                            rule.Folder,
                            resourceInfo.SubgroupName
                        }));
                        Logger.Info(Resources2.StringResources.GetString(48854) + directory.FullName);
                    }
                }
                try
                {
                    Logger.Info(Resources2.StringResources.GetString(48894) + resourceInfo.Title + Resources2.StringResources.GetString(48968) + resourceInfo.FileSizeInMB + Resources2.StringResources.GetString(48978) + resourceInfo.Magnet);
                    // Each resource is sent in its own single-item list, so success is tracked per
                    // resource.
                    bool result = await this.AddAutoDownloadTask(rule, new List<ResourceInfo> { resourceInfo }, directory.FullName) > 0;
                    if (result)
                    {
                        Logger.Info(Resources2.StringResources.GetString(48998));
                        magnets.Add(resourceInfo.Magnet);
                    }
                    else
                    {
                        Logger.Info(Resources2.StringResources.GetString(49028));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warning(ex);
                }
            }
            return magnets.Count;
        }

        public async Task SyncAllRules()
        {
            await this.SyncAutoDownloadRules();
        }

        /// <summary>
        /// The remote subscribe runs first so a returned service Id is copied onto the rule before
        /// it is stored locally. A null service result leaves the local Id unchanged. The local add
        /// and RuleAdded happen whether or not remote sync is possible.
        /// </summary>
        public async Task AddRule(AutoDownloadRule localRule)
        {
            if (this.UserManager.CanSyncSoap)
            {
                var serviceRule = await UserManager.SubscribeRule(localRule);
                if (serviceRule != null)
                    localRule.Id = serviceRule.Id;
            }
            UserManager.AddLocalRule(localRule);
            RuleAdded?.Invoke(this, new AutoDownloadRuleAddedEventArgs(localRule));
        }

        public ResourceInfo[] FilterResources(
            IEnumerable<ResourceInfo> resources,
            bool removeDuplicated,
            int limitFileSize,
            bool logDetails = false)
        {
            // A null sequence yields an empty array rather than an exception.
            if (resources == null)
                return new ResourceInfo[0];
            List<ResourceInfo> resourceInfoList = resources.ToList<ResourceInfo>();
            if (removeDuplicated)
            {
                // Keeps one resource per exact Title, the one with the latest PublishDateTime.
                // Three entries titled "T" dated the 1st, 5th and 3rd collapse to the one from the
                // 5th.
                resourceInfoList = resourceInfoList.GroupBy<ResourceInfo, string>(i => i.Title)
                    .Select(i => i.ToArray())
                    .Select(k => k.OrderByDescending(i => i.PublishDateTime).First())
                    .ToList();
                if (logDetails)
                {
                    foreach (var resourceInfo in resourceInfoList)
                        Logger.Info(Resources2.StringResources.GetString(48480) + resourceInfo.Title +
                                    Resources2.StringResources.GetString(48542) + resourceInfo.Magnet);
                }
                List<ResourceInfo> collection = new List<ResourceInfo>();
                foreach (ResourceInfo resource in resourceInfoList)
                {
                    // Resources already marked for removal are not used as the base for further
                    // matches.
                    if (collection.Contains(resource))
                        continue;
                    // The normalized title is made by stripping a resource-string pattern,
                    // ignoring case. Below, other resources are compared against it after a
                    // different pattern is stripped from their own titles.
                    string normalizedTitle = Regex.Replace(resource.Title,
                        Resources2.StringResources.GetString(48562), string.Empty,
                        RegexOptions.IgnoreCase);
                    // For titles holding either of the first two markers, every other resource
                    // whose stripped title matches and which lacks the excluded marker is
                    // collected for removal.
                    if (resource.Title.Contains(Resources2.StringResources.GetString(48582)) ||
                        resource.Title.Contains(Resources2.StringResources.GetString(48590)))
                    {
                        var infoEnumerable = resourceInfoList.Where(
                            item =>
                            {
                                if (Regex.Replace(item.Title,
                                        Resources2.StringResources.GetString(49466), string.Empty,
                                        RegexOptions.IgnoreCase) == normalizedTitle)
                                    return !item.Title.Contains(
                                        Resources2.StringResources.GetString(49662));
                                return false;
                            }
                        );
                        collection.AddRange(infoEnumerable);
                    }
                    else if (resource.Title.Contains(
                                 Resources2.StringResources.GetString(48598)) ||
                             resource.Title.Contains(
                                 Resources2.StringResources.GetString(48606)))
                    {
                        var infoEnumerable = resourceInfoList.Where(
                            item =>
                            {
                                if (Regex.Replace(item.Title,
                                        Resources2.StringResources.GetString(49544), string.Empty,
                                        RegexOptions.IgnoreCase) == normalizedTitle)
                                    return !item.Title.Contains(
                                        Resources2.StringResources.GetString(49796));
                                return false;
                            }
                        );
                        collection.AddRange(infoEnumerable);
                    }
                }
                // Except removes every collected resource by equality and also drops repeated
                // equal entries, so collecting the same item twice is harmless.
                resourceInfoList = resourceInfoList.Except<ResourceInfo>(collection)
                    .ToList<ResourceInfo>();
                if (logDetails)
                {
                    foreach (var resourceInfo in resourceInfoList)
                        Logger.Info(Resources2.StringResources.GetString(48614) + resourceInfo.Title +
                                    Resources2.StringResources.GetString(48542) + resourceInfo.Magnet);
                }
            }
            // Zero or a negative limit turns the size filter off. With limit 500, a 700 MB file is
            // dropped and a 500 MB file is kept, since the bound is inclusive.
            if (limitFileSize > 0)
            {
                resourceInfoList = resourceInfoList.Where<ResourceInfo>(item => item.FileSizeInMB <= limitFileSize).ToList<ResourceInfo>();
                if (logDetails)
                {
                    foreach (var resourceInfo in resourceInfoList)
                        Logger.Info(string.Format(Resources2.StringResources.GetString(48684), limitFileSize,
                            resourceInfo.Title, resourceInfo.FileSizeInMB, resourceInfo.Magnet));
                }
            }
            // Newest first is the final order, whatever order the input came in.
            resourceInfoList = resourceInfoList
                .OrderByDescending<ResourceInfo, DateTime>(j => j.PublishDateTime)
                .ToList<ResourceInfo>();
            if (logDetails)
            {
                foreach (var resourceInfo in resourceInfoList)
                    Logger.Info(string.Format(Resources2.StringResources.GetString(48808), resourceInfo.Title,
                        resourceInfo.PublishDateTime, resourceInfo.Magnet));
            }
            return resourceInfoList.ToArray();
        }

        /// <summary>
        /// Remote sync runs first when allowed, so the local update happens only after it has
        /// completed without throwing.
        /// </summary>
        public async Task UpdateRule(AutoDownloadRule localRule)
        {
            if (this.UserManager.CanSyncSoap)
                await this.SyncAutoDownloadRule(localRule);
            this.UserManager.UpdateLocalRule(localRule);
        }
    }
}
