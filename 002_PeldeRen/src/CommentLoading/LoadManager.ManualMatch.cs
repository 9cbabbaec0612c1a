/*
 * Loads danmaku comments for a file the user matched by hand, then may prompt once about
 * converting traditional Chinese comment text. LoadManuallyMatchedComment looks the file up among
 * the context's second-query results, re-runs a single match by hash, name, size and duration, and
 * stores the result and cached related items on the shared MatchContext. It then loads comments in
 * one of two ways and hands them to motifyComment, which reads and saves guide and appearance
 * settings. Every failure or missing match yields MatcherHelper.EmptyList rather than an
 * exception.
 */
using System;
using System.Net.Http;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FirstFloor.ModernUI.Presentation;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.EventService.Reflective.Style;
using FirstFloor.ModernUI.Windows.Controls;
using Zensatec.Configuration;
using System.Windows.Media.Animation;
using FirstFloor.ModernUI.Windows.Converters;
using System.Collections.Generic;
using System.IO;
using Zensatec.Entity;
using Zensatec.ClientModel;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Zensatec.Download;
using Zensatec.Download.Source;
using Zensatec.Entity.ServiceEntity;
using Zensatec.ActivateApi;
using Zensatec.Player;
using Zensatec.Provider;
using Zensatec.Download.Utilities;
using System.Text;
using Torlatro.DmEngine;
using log4net;
using Zensatec.SystemModel;
using System.Threading.Tasks;
using Zensatec.Download.Download.Cache;
using ffObj = FirstFloor.ModernUI.Presentation.AppearanceManager;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Runtime.Caching;

namespace CommentLoading
{
    partial class LoadManager: GeneralInjected , ILoadManager
    {
        /// <summary>
        /// Decides whether to ask about automatic conversion, using the UI culture or the loaded
        /// comments, and records the answer in the global settings.
        /// </summary>
        private async Task motifyComment(List<DmItem> allComments)
        {
            // Once the guide flag is set, the prompt is never shown again.
            if (GlobalConfig.Guide.Config.ChsConvert)
            {
                return;
            }
            // Mode 0 means no choice has been stored yet; a stored 1 or 2 skips both prompts.
            if (GlobalConfig.CommentAppearance.Config.ChsConvertMode == 0)
            {
                // Upper-casing makes "zh-TW" compare equal to "ZH-TW".
                string cul =  CultureInfo.CurrentUICulture.Name.ToUpperInvariant();
                if (cul == "ZH-TW"||cul == "ZH-MO"||cul == "ZH-HK")
                {
                    MessageBoxEvent mbe = new MessageBoxEvent("关闭繁体自动转换吗（我给你关了）？\n\n关闭或打开你还会被弹窗问！", "体验优化提示", MessageBoxButton.YesNo);
                    await mbe.Invoke();
                    if (mbe.MessageBoxResult == MessageBoxResult.Yes)
                    {
                        GlobalConfig.CommentAppearance.Config.ChsConvertMode = 2;
                        GlobalConfig.CommentAppearance.Save();
                    }
                    // The flag is set whatever the answer, so a No also ends future prompts.
                    GlobalConfig.Guide.Config.ChsConvert = true;
                    GlobalConfig.Guide.Save();
                }
                else
                {
                    // The pattern comes from the resource string, so what it matches is defined
                    // there.
                    Regex regex = new Regex(Resources.ResourceManager.GetString("SpoilerRegex_Command"));
                    if (allComments.Any((di) => regex.IsMatch(di.Message)))
                    {
                        MessageBoxEvent mbe = new MessageBoxEvent("开启繁体自动转换吗？\n\n关闭或打开你还会被弹窗问！", "体验优化提示", MessageBoxButton.YesNo);
                        await mbe.Invoke();
                        if (mbe.MessageBoxResult == MessageBoxResult.Yes)
                        {
                            GlobalConfig.CommentAppearance.Config.ChsConvertMode = 1;
                            GlobalConfig.CommentAppearance.Save();
                        }
                        // This branch is the only place the flag is set outside the listed
                        // cultures, so if no comment matches, the check runs again on the next
                        // load.
                        GlobalConfig.Guide.Config.ChsConvert = true;
                        GlobalConfig.Guide.Save();
                    }
                }
            }
        }
        public async Task<List<DmItem>> LoadManuallyMatchedComment(string filePath, MatchContext context, bool supressWindow = false)
        {
            try
            {
                // Lookup is by exact path equality; a path not among the second-query results
                // falls through to the empty-list branch.
                var file= context.SecondQueryInformations.FirstOrDefault(q => q.FilePath == filePath);
                //如果已经匹配上了，直接搜索弹幕
                if (file != null)
                {
                    // Duration is cast to int, so fractional parts are dropped, e.g. 1420.7
                    // becomes 1420.
                    var sr = await context.preferService.MatchSingle(motifyHashString(file.Hash), Path.GetFileName(file.FilePath), file.FileSize, (int)file.Duration);
                    context.CurrentMatch = sr;
                    String cachekey = $"DetectedRelated_{motifyHashString(file.Hash)}";

                    // An empty array is cached under this key when none exists, so the Get and
                    // cast below never see null.
                    if (!MemoryCache.Default.Contains(cachekey))
                    {
                        MemoryCache.Default.Add(cachekey, new RelatedItem[0], new CacheItemPolicy());
                    }
                    // Related items without a URL are dropped before use.
                    context.RelatedItems = ((RelatedItem[])MemoryCache.Default.Get(cachekey)).Where(q => !string.IsNullOrEmpty(q.Url)).ToList();
                    List<DmItem> allComments; ;
                    if (supressWindow || GlobalConfig.Danmaku.BackgroundLoad)
                    {
                        // The title is the anime title alone when the first match has no title,
                        // otherwise anime title, a space and episode title, e.g. "A" and "Ep1"
                        // give "A Ep1".
                        allComments = await context.commentLoader.RetrieveDandanCommentByEpisodeIdAsync(sr.matches.Select(q => q.episodeId).FirstOrDefault().ToString(), string.IsNullOrEmpty(sr.matches.Select(q => q.title).FirstOrDefault()) ? sr.animeTitle : sr.animeTitle + " " + sr.matches.Select(q => q.title).FirstOrDefault(), file.FilePath, true, false, null, GlobalConfig.Danmaku.CombineRelated, context.RelatedItems.Take(GlobalConfig.Danmaku.MaxRelatedVideo).ToArray());
                    }
                    else
                    {
                        // In this path the first match's title is always appended, even when
                        // empty.
                        allComments= await context.commentLoader.Retrieve($"{sr.animeTitle} {sr.matches.Select(q => q.title).FirstOrDefault()}", context.RelatedItems?.Take(GlobalConfig.Danmaku.MaxRelatedVideo).ToArray());
                    }
                    motifyComment(allComments);

                    LogManager.GetLogger("SystemModel").Info("手动匹配成功");

                    return allComments;
                }
                else
                {
                    LogManager.GetLogger("SystemModel").Info("没匹配上，没办法加载弹幕");
                    return MatcherHelper.EmptyList;//没匹配上，没办法加载弹幕
                }
            }
            catch(Exception ex)
            {
                LogManager.GetLogger("SystemModel").Error("手动匹配失败", ex);
                return MatcherHelper.EmptyList;
            }
        }

    }
}
