/*
 * Adds download tasks for a batch of resources matched by a rule. Each magnet goes either to the
 * local download centre through an awaited event or, once parsed into a torrent file, to
 * AddRemoteTask, depending on a stored integration setting. When that setting is negative it is
 * first set from the Aria2 flag and saved. Each successful addition is counted, and the newest
 * publish date among them is written back to the stored rule before the configuration is saved
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torlatro.DownloadCenter;
using Torlatro.EventService;
using Torlatro.Log;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;

namespace AutoDownload
{
    internal partial class AutoDownloadManager : Torlatro.Injection.GeneralInjected, IAutoDownloadManager
    {
        /// <summary>
        /// Returns false without raising the event when the folder is null, empty or whitespace;
        /// otherwise the result is the event's IsSuccess after it has been awaited.
        /// </summary>
        private async Task<bool> AddMagnetAsync(string magnet, string folder)
        {
            if (!string.IsNullOrWhiteSpace(folder))
            {
                DownloadCenterViewModel downloadManager = InjectionContext.GetObject<DownloadCenterViewModel>();
                AddDownloadTaskEvent args = new AddDownloadTaskEvent();
                args.MagnetUrl = magnet;
                args.SavePath = folder;
                args.SkipIfTaskExists = true;
                await args.Invoke();
                return args.IsSuccess;
            }
            return false;
        }

        /// <summary>
        /// A folder, when given, takes the place of the rule's folder for the local centre.
        /// </summary>
        public async Task<int> AddAutoDownloadTask(AutoDownloadRule rule, List<ResourceInfo> resourceInfos, string folder = null)
        {
            if (resourceInfos.Any())
            {
                DateTime? latest = null;
                int addCount = 0;
                foreach (var item in resourceInfos)
                {
                    bool b = false;
                    // This runs for every item, but once set the value is 0 or 1, so this save
                    // happens at most once per call.
                    if (GlobalConfig.Connection.Config.DefaultAutoDownloadIntegration < 0)
                    {
                        GlobalConfig.Connection.Config.DefaultAutoDownloadIntegration = (GlobalConfig.Connection.Config.Aria2?.EnableAutoDownloadIntegration ?? false) ? 1 : 0;
                        GlobalConfig.Connection.Save();
                    }

                    // Zero or below uses the local centre with the given folder or else the rule's
                    // folder; a positive value is passed to AddRemoteTask as its second argument.
                    if (GlobalConfig.Connection.Config.DefaultAutoDownloadIntegration <= 0)
                    {
                        b = await AddMagnetAsync(
                                        item.Magnet,
                                        folder ?? rule.Folder);
                    }
                    else
                    {
                        AddMagnetWindowViewModel magnetWin = new AddMagnetWindowViewModel(item.Magnet);
                        await magnetWin.ParseUrl(true);
                        var results = magnetWin.MagnetParseResults;
                        // Only a magnet that parses to exactly one successful result is sent on;
                        // otherwise b stays false and the item is not counted.
                        if (results.Count == 1 && results[0].ParseSuccessed)
                        {
                            var m = results.First();
                            try
                            {
                                await AddRemoteTask(m.TorrentFilePath, GlobalConfig.Connection.Config.DefaultAutoDownloadIntegration);
                                b = true;
                            }
                            catch (Exception e)
                            {
                                // The failure is logged and the item counts as not added, so the
                                // loop goes on to the next item.
                                Logger.Warning(e, "Auto Download Failed");
                                b = false;
                            }
                        }
                    }
                    if (b)
                    {
                        // Only added items can move latest; for example, if the item with the
                        // newest date fails, the rule gets the newest date among the items that
                        // succeeded.
                        var dl = DateTime.Parse(item.PublishDate);
                        if (dl > (latest ?? DateTime.MinValue))
                            latest = dl;
                        addCount++;
                    }
                }
                // latest is still null when no item was added, so the rules are not touched and
                // the returned count is 0.
                if(latest != null)
                {
                    GlobalConfig.Connection.Config.AutoDownloadRules = GlobalConfig.Connection.Config.AutoDownloadRules ?? new List<AutoDownloadRule>(0);
                    // The stored rule is the same instance when present, otherwise the first rule
                    // sharing this folder gets the date; if none matches, nothing is updated but
                    // the config is still saved.
                    var r = GlobalConfig.Connection.Config.AutoDownloadRules.FirstOrDefault(it => ReferenceEquals(it, rule))
                            ?? GlobalConfig.Connection.Config.AutoDownloadRules.FirstOrDefault(it=>it.Folder == rule.Folder);
                    if (r != null)
                        r.LastDownloadTime = latest.Value;
                    GlobalConfig.Connection.Save();
                }
                return addCount;
            }
            // An empty list returns 0 without reading or saving the configuration.
            return 0;
        }
    }
}
