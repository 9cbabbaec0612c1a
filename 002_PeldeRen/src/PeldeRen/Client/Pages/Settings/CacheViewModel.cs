/*
 * Six commands for a settings page each clear one cache, but only after the user answers Yes in a
 * shared confirmation prompt (AskAgreed). The injected accessors and cache manager do the removal.
 * The image cache is cleared by deleting files from a directory instead. The injected properties
 * are read only when a command runs, not in the constructor, so they must be set before any
 * command executes.
 */
using System;
using System.IO;
using System.Runtime.Caching;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;

using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;

using Zensatec.ClientModel;
using Zensatec.Cache.Accessor;
using Torlatro.Injection;

namespace PeldeRen.Client.Pages.Settings
{
    public class CacheViewModel : InjectedNotifyPropertyChanged
    {
        #region Injected Field

        [Inject]
        public ICacheEntityManager CacheManager { get; set; }

        [Inject]
        public ISendCommentCacheAccessor SendCommentCacheAccessor { get; set; }

        [Inject]
        public IMatchCacheAccessor MatchCacheAccessor { get; set; }

        [Inject]
        public IRelatedCacheAccessor RelatedCacheAccessor { get; set; }

        #endregion

        #region Commands
        public ICommand ClearSendCommentCache { get; set; }
        public ICommand ClearMatchCache { get; set; }
        public ICommand ClearCommentCache { get; set; }
        public ICommand ClearRelatedCache { get; set; }
        public ICommand ClearThirdPartyCommentCache { get; set; }
        public ICommand ClearImageCache { get; set; }
        #endregion

        public CacheViewModel()
        {
            // Entries are fetched first and then removed one at a time by CID, each removal
            // awaited in turn; if one removal throws, the later entries are left in place.
            ClearSendCommentCache = new RelayCommand(async a =>
            {
                if (await AskAgreed())
                {
                    var caches = await SendCommentCacheAccessor.GetAllSendCommentCache();
                    foreach (var cache in caches)
                    {
                        await SendCommentCacheAccessor.RemoveSendCommentCache(cache.CID);
                    }
                }
            });

            ClearMatchCache = new RelayCommand(async a =>
            {
                if (await AskAgreed())
                {
                    await MatchCacheAccessor.ClearAllMatch();
                }
            });

            ClearCommentCache = new RelayCommand(async a =>
            {
                // Trim(100) evicts all entries from the default MemoryCache. It runs before the
                // prompt, so it happens even if the user answers No.
                MemoryCache.Default.Trim(100);
                if (await AskAgreed())
                {
                    CacheManager.CommentCacheManager.RemoveAll();
                }
            });

            ClearRelatedCache = new RelayCommand(async a =>
            {
                MemoryCache.Default.Trim(100);
                if (await AskAgreed())
                {
                    await RelatedCacheAccessor.ClearAllRelated();
                }
            });

            ClearThirdPartyCommentCache = new RelayCommand(async a =>
            {
                MemoryCache.Default.Trim(100);
                if (await AskAgreed())
                {
                    CacheManager.ThirdPartyCommentCacheManager.RemoveAll();
                }
            });

            ClearImageCache = new RelayCommand(async a =>
            {
                if (await AskAgreed())
                {
                    // Only files directly in the cache directory are enumerated; subdirectories
                    // are not touched.
                    foreach (var item in Directory.EnumerateFiles(CachedImage.AppCacheDirectory))
                    {
                        try
                        {
                            // A failed delete is swallowed so the remaining files are still tried.
                            // The success message below is shown even if some deletes failed.
                            File.Delete(item);
                        }
                        catch { }
                    }
                    await new MessageBoxEvent("图片缓存清空成功", "", MessageBoxButton.OK).Invoke();
                }
            });
        }

        /// <summary>
        /// 得到用户明确同意该操作
        /// </summary>
        async Task<bool> AskAgreed()
        {
            // The prompt is awaited before its result is read. Any answer other than Yes,
            // including closing the box, makes this return false.
            var messageBoxEvent = new MessageBoxEvent("该操作可能会使弹弹play执行某些无法挽回的修改" + Environment.NewLine + "是否依然执行？", "警告", MessageBoxButton.YesNo);
            await messageBoxEvent.Invoke();
            return messageBoxEvent.MessageBoxResult == MessageBoxResult.Yes;
        }
    }
}
