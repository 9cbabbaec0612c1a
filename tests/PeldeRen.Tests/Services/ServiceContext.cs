using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DanmakuComments;
using PeldeRen.Tests.Cache;
using PlaybackSession;
using PlayListControl;
using RecentPlayClient;
using RemoteMatching;
using Torlatro.Injection;
using Zensatec.Cache.Accessor;
using Zensatec.ClientModel;

namespace PeldeRen.Tests.Services
{
    /// <summary>
    /// Binds the services and the cache accessors as the start does, the cache under a temporary
    /// folder. The frame helper (its members name WPF types, which Mono lacks), the library and the
    /// user manager are held as null.
    /// </summary>
    internal static class ServiceContext
    {
        public static void Bind()
        {
            TemporaryCacheDirectory.Use();
            var context = InjectionContext.Default;
            context.Bind<IContext, PlaybackContext>(true);
            context.Bind<IMatchManager, MatchService>(true);
            context.Bind<ICommentManager, CommentManager>(true);
            context.Bind<IPlayListManager, PlayListManager>(true);
            context.Bind<IRecentPlayManager, RecentPlayManager>(true);
            context.Bind<IMatchCacheAccessor, MatchCacheAccessor>(true);
            context.Bind<IPlayListAccessor, PlayListAccessor>(true);
            context.Bind<IRelatedCacheAccessor, RelatedCacheAccessor>(true);
            context.Bind<ISendCommentCacheAccessor, SendCommentCacheAccessor>(true);
            context.Bind<IRecentPlayAccessor, RecentPlayAccessor>(true);
            var instances = (Dictionary<Type, object>)typeof(InjectionContext).GetField("m_instances", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context);
            lock (typeof(InjectionContext).GetField("m_lock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context))
            {
                instances[typeof(IFrameHelperManager)] = null;
                instances[typeof(ILibraryManager)] = null;
                instances[typeof(IUserManager)] = null;
            }
        }

        public static T Get<T>() => InjectionContext.Default.GetObject<T>();

        /// <summary>A small file with its own content, so its hash is its own.</summary>
        public static string NewVideoFile(string name)
        {
            var directory = Path.Combine(Path.GetTempPath(), "PeldeRen.Services." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            var path = Path.Combine(directory, name);
            File.WriteAllBytes(path, Guid.NewGuid().ToByteArray());
            return path;
        }
    }
}
