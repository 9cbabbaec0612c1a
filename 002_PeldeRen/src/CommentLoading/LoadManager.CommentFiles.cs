/*
 * Loads comment items from two kinds of source. A local comment file is parsed by a provider
 * chosen for its path. Its items are tagged with one new group named after the file and offered to
 * an optional callback that may veto them. If not vetoed, they are added to the visual collection
 * and filtered. A matched file's comments are gathered, filtered, stripped of their group and
 * de-duplicated. They are then cached for ten minutes under a key built from the upper-cased path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using PeldeRen.Client.Model.Utility;
using Torlatro.DmEngine;
using Torlatro.Injection;
using Torlatro.Log;
using ICommentProvider = Zensatec.Provider.ICommentProvider;
using ILocalCommentFileProvider = Zensatec.Provider.ILocalCommentFileProvider;
namespace CommentLoading
{
    internal partial class LoadManager : GeneralInjected, ILoadManager
    {
        public async Task LoadLocalCommentFileAsync(string filePath,
            Func<string, List<DmItem>, DmGroup, bool> preAddFunc)
        {
            var provider = ThirdPartyManager.GetProvider(filePath, true);
            // With no provider for the path the call returns at once, and nothing is logged or
            // added.
            if (provider == null) return;
            try
            {
                DmGroup group = null;
                List<DmItem> dms;
                var parser = provider as ILocalCommentFileProvider;
                // A provider that cannot parse from a file path is given the whole file text
                // instead.
                if (parser == null)
                {
                    string localFileString = File.ReadAllText(filePath);
                    dms = await provider.ParseInputString(localFileString);
                }
                else
                {
                    dms = await parser.ParseLocalFile(filePath);
                }

                var name = Path.GetFileName(filePath);
                group = new DmGroup(name, 0f, provider.DisplayName);
                // All items share the single group built here; for example, a path ending in a.xml
                // yields one group named a.xml.
                dms.ForEach(dm => dm.Group = group);

                var shouldAdd = true;
                // A null callback means the items are always added, while a false result skips
                // adding and only logs the path.
                if (preAddFunc != null)
                {
                    shouldAdd = preAddFunc(filePath, dms, group);
                }

                if (shouldAdd)
                {
                    var visualItems = Context.VisualItemCollection.AddDmItems(dms);
                    await FilterManager.ApplyFilterAndSave(visualItems);
                }
                else
                {
                    Logger.Info("[nfo.js 3.1] 因为prerun event返回true，所以最终没有追加任何弹幕。对于nfo.js，这表示可能应用了自定义合集名称" + filePath);
                }
            }
            catch (Exception e)
            {
                // Read, parse and add failures are logged as warnings and not rethrown, so the
                // returned task completes normally either way.
                Logger.Warning(e);
            }
        }

        public async Task<List<DmItem>> LoadCommentsAsync(string filePath, MatchContext context, bool supressWindow)
        {
            var cssFile = new FileInformation();
            cssFile.FilePath = filePath;
            var match = await Match(cssFile, context, supressWindow);
            var dms = await GetAllCommentItems(match, cssFile);
            if (!supressWindow)
            {
                // Related comments are fetched only when windows are allowed.
                dms.AddRange(await GetComments(cssFile, match));
            }
            dms = await FilterManager.ApplyFilterToDmItemList(dms);
            // The group is cleared after filtering, so every returned item carries no group.
            dms.ForEach(dm => dm.Group = null);
            // Duplicates are dropped after filtering, and the first occurrence is kept, so comments
            // from the main match win over related ones appended after them.
            dms = dms.Distinct().ToList();

            //缓存：与载入时查找的键相同
            MemoryCache.Default.Add(Resources2.StringResources.GetString(88334) + filePath.ToUpper(),
                dms, DateTimeOffset.Now.AddMinutes(10));
            return dms;
        }
    }
}
