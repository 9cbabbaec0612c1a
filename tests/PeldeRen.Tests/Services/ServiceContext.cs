using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PeldeRen.Tests.Cache;
using ServiceBindings;
using Torlatro.Injection;
using Zensatec.ClientModel;

namespace PeldeRen.Tests.Services
{
    /// <summary>
    /// Binds the services and the cache accessors through the start's own RegisterServices, the
    /// cache under a temporary folder. The frame helper (its members name WPF types, which Mono
    /// lacks), the library and the user manager are held as null.
    /// </summary>
    internal static class ServiceContext
    {
        public static void Bind()
        {
            TemporaryCacheDirectory.Use();
            ServiceBootstrapper.RegisterServices();
            HoldAsNull(typeof(IFrameHelperManager), typeof(ILibraryManager), typeof(IUserManager));
        }

        /// <summary>Makes the context answer null for these services.</summary>
        public static void HoldAsNull(params Type[] services)
        {
            var context = InjectionContext.Default;
            var instances = (Dictionary<Type, object>)typeof(InjectionContext).GetField("m_instances", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context);
            lock (typeof(InjectionContext).GetField("m_lock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context))
            {
                foreach (var service in services)
                    instances[service] = null;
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
