/*
 * Loads danmaku comments in two ways. GetCommentsAsync serves the cache entry for a match's unique
 * key when caching is preferred, the entry is large enough and it is not out of date; otherwise it
 * fetches from the manager and caches the result. GetCommentsFromRealDir parses every .xml file in
 * a local video's folder in parallel through third-party providers. Both methods set each returned
 * item's Group to a DmGroup built for its source.
 */
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using Zensatec.Entity;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Provider;
using Torlatro.DmEngine;
using Torlatro.Injection;
using Torlatro.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CommentLoading
{
    partial class CommentProvider : GeneralInjected, ILoadManager
    {
        /// <summary>
        /// 取得弹幕
        /// </summary>
        /// <param name="matchResult"></param>
        /// <returns></returns>
        public async Task<List<DmItem>> GetCommentsAsync(MatchResult matchResult)
        {
            // A null match returns an empty list before any cache lookup. An invalid match skips
            // the lookup and uses an empty cache entity.
            if(matchResult==null)
            {
                return new List<DmItem>();
            }

            var commentCache =
                matchResult.IsValidResult() ? this.CacheService.CommentCacheManager.FilterCaches(matchResult.CreateUniqueKey()).FirstOrDefault() :
                new CommentCacheEntity();

            // FilterCaches may find no entry for the key, and a fresh entity keeps the checks
            // below free of null.
            if (commentCache == null) commentCache = new CommentCacheEntity();

            List<DmItem> comments = new List<DmItem>();

            // All four conditions must hold. For example, with a threshold of 100 and 80 cached
            // comments, a fetch happens even when the cache is fresh.
            if (GlobalConfig.Connection.Config.PreferCache &&
                commentCache.Comments != null &&
                commentCache.Comments.Count() >= GlobalConfig.Connection.Config.AcplayCommentThresholdCount &&
                !this.IsCacheOutOfDate(commentCache.LastEditTime))
            {
                Logger.Info(Injection<string>.UsingCommentCache);
                comments = commentCache.Comments.ToList();
            }
            else
            {
                Logger.Info(Injection<string>.FetchingComment);
                try
                {
                    if (matchResult.IsValidResult())
                    {
                        comments = await this.Manager.GetComments(matchResult.CreateUniqueKey(), 0);

                        // The entry is stored under the same unique key used for the lookup above,
                        // and only Key and Comments are set here.
                        this.CacheService.CommentCacheManager.AddCache(new CommentCacheEntity
                        {
                            Key = matchResult.CreateUniqueKey(),
                            Comments = comments
                        });
                    }
                    else
                    {
                        comments = new List<DmItem>(0);
                    }
                    Logger.Info(Injection<string>.AcquireComment + comments.Count);
                }
                catch (Exception e)
                {
                    Logger.Warning(e);
                    // When the fetch fails, the method falls back to whatever the cache held, even
                    // if it is stale or below the threshold.
                    comments = commentCache.Comments ?? new List<DmItem>();
                }
            }
            // The group carries the match key and its time offset, and each item on either path is
            // tagged with it.
            DmGroup group = new DmGroup(matchResult.CreateUniqueKey(), matchResult.GetTimeOffset(), (string)DmGroup.Default);

            comments.ForEach(c=>
            {
                c.Group = group;
            });

            return comments;
        }

        /// <summary>
        /// 仅本地，从视频文件读取弹幕
        /// </summary>
        /// <param name="videoFilePath"></param>
        /// <returns></returns>
        public async Task<List<DmItem>> GetCommentsFromRealDir(string videoFilePath)
        {
            // A blank path returns an empty list without touching the disk.
            if (string.IsNullOrWhiteSpace(videoFilePath))
            {
                return new List<DmItem>(0);
            }
            Logger.Info(Injection<string>.SearchXmlInVideoDir);

            List<DmItem> commentsFromXml = new List<DmItem>();

            // Exceptions from listing the folder or from any file task surface through WhenAll and
            // are caught here. Items already added by tasks that succeeded are still returned.
            try
            {
                //GetDataFromFiles
                await Task.WhenAll(
                    Directory.GetFiles(Path.GetDirectoryName(videoFilePath))
                    .Where(f => f.ToLower().EndsWith(".xml"))
                    .Select(filePath => Task.Run(async () =>
                    {
                        Logger.Info(Injection<string>.LoadingCommentFile + filePath);

                        ICommentProvider provider = this.ThirdPartyManager.GetProvider(filePath, true);
                        // Files with no matching provider are skipped silently.
                        if (provider == null) return;

                        // Each file gets its own group, keyed by its path, with offset 0 and the
                        // file name as its label.
                        DmGroup group = new DmGroup(filePath, 0, Path.GetFileName(filePath));
                        List<DmItem> comments = default;
                        // Providers implementing ILocalCommentFileProvider read the file
                        // themselves, while others receive its whole text.
                        if (!(provider is ILocalCommentFileProvider LocalParser))
                            comments = await provider.ParseInputString(File.ReadAllText(filePath));
                        else
                            comments = await LocalParser.ParseLocalFile(filePath);

                        comments.ForEach(c => c.Group = group);

                        // Tasks run concurrently, so the shared list is locked while appending.
                        // The order of files in the result is therefore not fixed.
                        lock (commentsFromXml) commentsFromXml.AddRange(comments);
                    })));
            }
            catch (Exception e)
            {
                Logger.Warning(e);
            }
            
            return commentsFromXml;
        }
    }
}
