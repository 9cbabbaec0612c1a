/*
 * Builds a search query from an auto-download rule, fetches the matching resource list as JSON
 * over HTTP, and narrows it in stages: publish-date cutoff, FilterResources, then the rule's
 * MaxCount cap. With logDetails on, it logs the list after each stage.
 */
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using Torlatro;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.Log;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace AutoDownload
{
    internal partial class AutoDownloadManager : Torlatro.Injection.GeneralInjected, IAutoDownloadManager
    {

        /// <summary>
        /// Exceptions from the HTTP request or the JSON parse are not caught here, so they pass to
        /// the awaiting caller.
        /// </summary>
        private async Task<KeyValuePair<AutoDownloadRule, List<ResourceInfo>>> GetResourceAsync(AutoDownloadRule rule, bool logDetails)
        {
            Logger.Info("开始执行自动下载规则：" + rule.Description);
            if (logDetails)
                Logger.Info($"准备根据规则“{rule.Keyword}”自动检索新番。（规则ID {rule.SubgroupId}_{rule.TypeId} 开始时间 {rule.StartTime} 最后成功运行时间 {rule.LastDownloadTime} 最多尝试下载 {rule.MaxCount} 个任务）");
            // EscapeDataString keeps reserved characters in the keyword from breaking the query;
            // for example, "a b&c" becomes "a%20b%26c".
            var requestAddress = (string)NetConfig.AutoSearchApiServer + "?keyword=" + Uri.EscapeDataString(rule.Keyword);
            // Nullable rule fields add their query parameters only when set.
            if (rule.SubgroupId != null)
            {
                requestAddress += "&subgroup=" + rule.SubgroupId.ToString();
            }
            if (rule.TypeId != null)
            {
                requestAddress += "&sortId=" + rule.TypeId.ToString();
            }
            var rnd = new Random();
            requestAddress += "&sortId=" + rnd.Next().ToString();

            HttpClient httpClient = HttpClientFactory.Default.GetHttpClient();
            var resStr = await httpClient.GetStringAsync(requestAddress);
            var allResList = JsonConvert.DeserializeObject<ResourceList>(resStr);
            // A response without a resource array becomes an empty array, so the filters below
            // yield an empty result instead of throwing.
            allResList.Resources = allResList.Resources ?? new ResourceInfo[0];
            ResourceInfo[] infoArr;
            if (logDetails)
            {
                infoArr = allResList.Resources;
                foreach (ResourceInfo resourceInfo in infoArr)
                {
                    Logger.Info($"{resourceInfo.Title} {resourceInfo.PublishDateTime} {resourceInfo.FileSizeInMB} {resourceInfo.Magnet}");
                }
            }

            // Keeps only resources published strictly after LastDownloadTime; one published at
            // exactly that time is dropped.
            infoArr = allResList.Resources.Where(r=>rule.LastDownloadTime.CompareTo(r.PublishDateTime)<0).ToArray();
            if (logDetails)
            {
                foreach (ResourceInfo resourceInfo in infoArr)
                {
                    Logger.Info($"{resourceInfo.Title} {resourceInfo.PublishDateTime} {resourceInfo.FileSizeInMB} {resourceInfo.Magnet}");
                }
            }

            infoArr = FilterResources(infoArr, rule.ChooseNewerIfDuplicate, rule.LimitFileSize, logDetails);
            // Take keeps the first MaxCount items in their current order; a MaxCount of zero or
            // less yields none.
            infoArr = infoArr.Take(rule.MaxCount).ToArray();
            if (logDetails)
            {
                foreach (ResourceInfo resourceInfo in infoArr)
                {
                    Logger.Info($"最多下载 {rule.MaxCount} 个任务：{resourceInfo.Title} {resourceInfo.Magnet}");
                }
            }

            // The rule travels with its list so the caller gets both together.
            return new KeyValuePair<AutoDownloadRule, List<ResourceInfo>>(rule,infoArr.ToList());
        }
    }
}
