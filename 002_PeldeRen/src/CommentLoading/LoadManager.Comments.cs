/*
 * Gathers extra comment items for a file or a match. It first looks up related entries, then
 * fetches items for every related URL in parallel. Each item is tagged with a group built from
 * that entry's URL, its shift and its provider's display name. If anything fails, GetComments logs
 * a warning and returns an empty list instead of throwing.
 */
using System;

using System.Collections.Generic;




using System.Collections.Concurrent;


using log4net;

using System.Linq;

using System.Threading.Tasks;


using Zensatec.ClientModel;

using Torlatro;

using Zensatec.Provider;

using Zensatec.Entity.ServiceEntity;

using Torlatro.DmEngine;

using Torlatro.Injection;

using Torlatro.Log;

namespace CommentLoading{    internal partial class LoadManager:GeneralInjected, ILoadManager    {
        private async Task<List<DmItem>> GetComments(FileInformation fileInfo, MatchResult currentMatch)
        {
            List<DmItem> dmItems = new List<DmItem>();
            try
            {
                List<RelatedItem> relateds;
                // fileInfo wins over currentMatch when both are set; with neither, an empty list
                // flows on and no fetch happens.
                if (fileInfo != null)
                {
                    relateds = await MatchProvider.GetRelateds(fileInfo, true);
                }
                else if (currentMatch != null)
                {
                    relateds = await MatchProvider.GetRelatedsFromMatch(currentMatch);
                }
                else
                {
                    relateds = new List<RelatedItem>(0);
                }
                Logger.Info("Get Relateds Count" + relateds.Count);
                var additionalDms = await AddRelatedDms(relateds);
                if (additionalDms != null)
                {
                    Logger.Info("Additional Dm Count" + additionalDms.Count());
                    // Assigned only after every await succeeds, so an exception leaves dmItems as
                    // the empty list that is returned.
                    dmItems = additionalDms;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex,"获取扩展弹幕时发生错误","ExcetionHandler");
            }
            return dmItems;
        }

        private async Task<List<DmItem>> AddRelatedDms(IEnumerable<RelatedItem> relateds)
        {
            // A ConcurrentBag is used because each related entry's task adds items from its own
            // thread; the resulting order is not preserved.
            var dmItems = new ConcurrentBag<DmItem>();
            await Task.WhenAll(relateds.Select(ri => new
            {
                Relate = ri,
                RelatedProvider = ThirdPartyManager.GetProvider(ri.Url, true)
            }).Select(item => Task.Run(async () =>
            {
                var comments = await GetDmFromAllProviders(item.Relate.Url, item.RelatedProvider);
                // One DmGroup instance is shared by all comments from the same related entry.
                var group = new DmGroup(item.Relate.Url, item.Relate.Shift, item.RelatedProvider.DisplayName);
                comments.ForEach(comment => comment.Group = group);
                comments.ForEach(dmItems.Add);
            })));
            // Runs only after Task.WhenAll has finished, so the copied list holds every task's
            // items.
            return dmItems.ToList();
        }
    }}
