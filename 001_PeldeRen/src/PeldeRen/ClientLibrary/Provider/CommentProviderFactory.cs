/*
 * Builds one shared, lazily created list of comment providers, hands it out filtered by display
 * name, and picks the first provider that accepts a URL. The first call to GetAllProviders,
 * directly or through GetProviderFromUrl, fills the static list under a lock, and later calls
 * reuse it. Each provider gets the default HTTP client factory and the current provider config,
 * and an event subscription pushes later config changes to them.
 */
using BahamutDanmaku;
using DanmakuProvider;
using Zensatec.Entity;
using IqiyiProvider;
using PeldeRen.ClientLibrary.Provider.Fentaro;
using PeldeRen.ClientLibrary.Provider.Bilibili;
using PeldeRen.ClientLibrary.Provider.Nico;
using PeldeRen.ClientLibrary.Provider.Tucao;
using PeldeRen.ClientLibrary.Tool;
using Zensatec.Provider;
using OmoFunDanmaku;
using TencentDanmu;
using Youku.Comments;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace PeldeRen.ClientLibrary.Provider
{
    /// <summary>
    /// 弹幕源工厂类
    /// </summary>
    public abstract class CommentProviderFactory
    {
        /// <summary>
        /// 弹幕平台列表
        /// </summary>
        [ImportMany(typeof(ICommentProvider))]
        private static List<ICommentProvider> commentProviders;

        /// <summary>
        /// Guards the one-time creation of the provider list across threads.
        /// </summary>
        private static readonly object CommentProviderLock = new object();

        /// <summary>
        /// 初始化弹幕平台列表
        /// </summary>
        private static void InitializeProviders()
        {
            // Only a change of ProviderConfig is handled: the new config goes to every provider in
            // the list, and other property changes are ignored.
            ClientConfiguration.Current.PropertyChanged += delegate (object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(ClientConfiguration.Current.ProviderConfig))
                {
                    foreach (var i in commentProviders)
                    {
                        i.ProviderConfig = ClientConfiguration.Current.ProviderConfig;
                    }
                    return;
                }
            };
            // Order matters because GetProviderFromUrl returns the first match, so the local
            // provider is checked before the online ones.
            commentProviders = new List<ICommentProvider>
            {
                new Local.LocalProvider(),
                new Bilibili.BilibiliProvider(),
                new Tucao.TucaoProvider(),
                new Fentaro.FentaroProvider(),
                new Nico.NicoProvider(),
                new BahamutCommentProvider(),
                new FiveDmCommentProvider(),
                new OmoFunCommentProvider(),
                new IqiyiCommentProvider(),
                new YoukuCommentProvider(),
                new TencentCommentProvider()
            };
            foreach (var i in commentProviders)
            {
                i.HttpClientFactory = HttpClientFactory.Default;
                i.ProviderConfig = ClientConfiguration.Current.ProviderConfig;
            }
        }

        /// <summary>
        /// 获取全部已加载的弹幕平台
        /// </summary>
        /// <param name="disabledProviders">其中不想要的弹幕平台</param>
        /// <returns></returns>
        public static ReadOnlyCollection<ICommentProvider> GetAllProviders(IEnumerable<string> disabledProviders = null)
        {
            if (commentProviders == null)
            {
                lock (CommentProviderLock)
                {
                    // Checked again inside the lock so that a thread which waited does not build
                    // the list a second time.
                    if (commentProviders == null)
                    {
                        InitializeProviders();
                    }
                }
            }
            // A null argument means no provider is disabled.
            var disabled = disabledProviders?.ToList() ?? new List<string>();
            // Names match DisplayName ignoring case under the current culture, and each call
            // returns a new read-only copy, so callers cannot change the shared list.
            return commentProviders.Where(p => !disabled.Contains(p.DisplayName, StringComparer.CurrentCultureIgnoreCase)).ToList().AsReadOnly();
        }

        /// <summary>
        /// 获取指定Url对应的弹幕平台
        /// </summary>
        /// <param name="url"></param>
        /// <param name="disabledProviders"></param>
        /// <returns></returns>
        public static ICommentProvider GetProviderFromUrl(string url, IEnumerable<string> disabledProviders = null)
        {
            // Returns null when no enabled provider's CheckUrl accepts the URL.
            return GetAllProviders(disabledProviders).FirstOrDefault(p => p.CheckUrl(url));
        }
    }
}
