/*
 * Sends a .torrent file to a remote aria2 engine and fetches a search preview list. AddRemoteTask
 * checks the engine choice and aria2 settings, reads the torrent's hash through the local download
 * engine, then hands off to DownloadTorrent. DownloadTorrent refuses a hash aria2 already holds,
 * adds the file and saves aria2's session. Failures reach callers as RemoteTaskFailedException
 * carrying a reason. PreviewResults builds a query URL from optional filters and deserializes the
 * JSON reply.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torlatro.Injection;
using Newtonsoft.Json;
using AriaNet;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.Log;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Configuration;
using Resources2;

namespace AutoDownload
{

    internal partial class AutoDownloadManager : GeneralInjected, IAutoDownloadManager
    {

        /// <summary>
        /// Hands a .torrent to a remote engine. aria2 is the only one with an add call: it is index 1
        /// in the auto-download choice (0 there is the local centre) and the first remote engine.
        /// </summary>
        public async Task AddRemoteTask(string torrentPath, int engineIndex)
        {
            // Indexes up to 1 pass this check. A higher index, or no aria2 settings, fails as
            // NotConfigured before the torrent file is read.
            if (engineIndex > 1 || GlobalConfig.Connection.Config.Aria2 == null)
            {
                throw new RemoteTaskFailedException(AutoDownloadFailedReason.NotConfigured);
            }
            string hash;
            try
            {
                // Any exception while reading the file for its hash is logged and reported as
                // InvalidTorrentFile.
                hash = InjectionContext.GetObject<Zensatec.Download.IDownloadEngine>().GetIdentify(torrentPath);
            }
            catch (Exception ex)
            {
                Logger.Warning(ex);
                throw new RemoteTaskFailedException(AutoDownloadFailedReason.InvalidTorrentFile);
            }
            await DownloadTorrent(hash, torrentPath);
        }

        private async Task DownloadTorrent(string hash, string filePath)
        {
            var filter = new AriaStatusHashFilter();
            filter.hash = hash;
            Logger.Info(StringResources.GetString(85286) + filter.hash);
            try
            {
                var manager = new AriaManager(GlobalConfig.Connection.Config.Aria2.ToString(), GlobalConfig.Connection.Config.Aria2.Token, HttpClientFactory.Default.GetHttpClient());
                var status = await manager.GetAllStatus();
                // The hash is tested against every task aria2 reports. A match throws TaskExists,
                // which the catch filter below lets through unchanged.
                if (status.FirstOrDefault(filter.MatchesHash) != null)
                {
                    throw new RemoteTaskFailedException(AutoDownloadFailedReason.TaskExists);
                }
                // AddTorrent returns the new task's gid, which is only logged. SaveSession then
                // asks aria2 to write its session.
                var gidTask = await manager.AddTorrent(filePath);
                await manager.SaveSession();
                Logger.Info(StringResources.GetString(85328) + gidTask);
            }
            catch (Exception ex) when (!(ex is RemoteTaskFailedException))
            {
                Logger.Info(StringResources.GetString(85394));
                Logger.Error(ex);
                // Every other failure leaves this method as a RemoteTaskFailedException with
                // reason Unknown; the duplicate-task check above keeps its own reason.
                throw new RemoteTaskFailedException(AutoDownloadFailedReason.Unknown);
            }
        }

        public async Task<ResourceList> PreviewResults(string keyword, int? subgroupId, int? typeId)
        {
            var url = StringResources.GetString(84416) + Uri.EscapeDataString(keyword);
            // Null and int.MinValue both leave the filter out. For example, subgroupId 5 appends
            // the subgroup segment followed by "5".
            if (subgroupId.HasValue && subgroupId != int.MinValue)
            {
                url = url + StringResources.GetString(75996) + subgroupId.ToString();
            }
            if (typeId.HasValue && typeId != int.MinValue)
            {
                url = url + StringResources.GetString(75980) + typeId.ToString();
            }
            // A fresh random non-negative number is appended as the last parameter on each call.
            url = url + StringResources.GetString(84490) + new Random().Next().ToString();
            var json = await HttpClientFactory.Default.GetHttpClient().GetStringAsync(url);
            var result = JsonConvert.DeserializeObject<ResourceList>(json);
            // A reply without a resource array yields an empty array, not null.
            result.Resources = result.Resources ?? new ResourceInfo[0];
            return result;
        }
    }
}
