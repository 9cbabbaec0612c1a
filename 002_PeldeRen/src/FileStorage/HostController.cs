/*
 * Runs one Nancy self-hosted HTTP server on localhost at the port from
 * GlobalConfig.WebHost.Config, and notifies listeners through a shared status-changed delegate
 * whenever it starts or stops. StartHost builds the host configuration, records Port, starts the
 * server and sets the running flag before raising the event. StopHost stops and disposes the host,
 * clears it and raises the event again. Handlers are attached and detached with lock-free
 * compare-and-swap loops on that delegate. A separate name list hands out stable indices through
 * RegisterName, and the static constructor runs InitializeDependencies before that list is
 * created.
 */
using log4net;
using Nancy;
using Nancy.Hosting.Self;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using System.Net.NetworkInformation;
using QRCoder;
using FirstFloor.ModernUI.Presentation;

namespace FileStorage
{
    internal static class HostController
    {
        /// <summary>
        /// Holds the NancyHost, typed as object; null means no host, which is how StartHost detects
        /// an existing server and how StopHost skips stop and dispose.
        /// </summary>
        private static object host;
        private static EventHandler statusChanged;
        private static bool isRunning;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddStatusChangedHandler(object handler)
        {
            EventHandler eventHandler = HostController.statusChanged;
            // Compare-and-swap loop: combine the handler into the snapshot and publish it only if
            // the field still equals that snapshot; otherwise CompareExchange returns the newer
            // value and the loop retries with it, so a handler added concurrently by another
            // thread is not lost.
            while (true)
            {
                EventHandler eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, (Delegate)handler);
                eventHandler = Interlocked.CompareExchange<EventHandler>(ref HostController.statusChanged, value2, eventHandler2);
                if ((object)eventHandler == (object)eventHandler2)
                {
                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveStatusChangedHandler(object handler)
        {
            EventHandler eventHandler = HostController.statusChanged;
            // Same retry loop as AddStatusChangedHandler; Delegate.Remove drops the last matching
            // entry in the invocation list, so a handler added twice needs two removals.
            while (true)
            {
                EventHandler eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, (Delegate)handler);
                eventHandler = Interlocked.CompareExchange<EventHandler>(ref HostController.statusChanged, value2, eventHandler2);
                if ((object)eventHandler == (object)eventHandler2)
                {
                    break;
                }
            }
        }

        public static DateTime LastAccessTime { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRunning()
        {
            return HostController.isRunning;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetRunning(bool value)
        {
            HostController.isRunning = value;
        }

        /// <summary>
        /// Zero until StartHost first runs, and it keeps the last started port after StopHost.
        /// </summary>
        public static int Port { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        private static List<string> Registry { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetRegistry()
        {
            return HostController.Registry;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartHost()
        {
            // A second call while a host exists returns here, so it neither builds another
            // listener nor raises the event again.
            if (HostController.host != null)
            {
                return;
            }
            HostConfiguration configuration = new HostConfiguration();
            // RewriteLocalhost lets Nancy listen on the localhost URI as a wildcard host, and
            // CreateAutomatically lets it try to add the URL reservation needed when the process
            // may not listen on that prefix.
            SetRewriteLocalhost(configuration, true);
            UrlReservations urlReservations = new UrlReservations();
            SetCreateUrlReservations(urlReservations, true);
            SetUrlReservations(configuration, urlReservations);
            // Port is stored from the same config value the URI is built from, so the two match.
            HostController.Port = GlobalConfig.WebHost.Config.Port;
            NancyHost nancyHost = new NancyHost(configuration, new Uri[1]
            {
                new Uri(ConcatStrings("http://localhost:", GlobalConfig.WebHost.Config.Port.ToString()))
            });
            HostController.host = nancyHost;
            ((NancyHost)HostController.host).Start();
            SetRunning(true);
            // Copying the delegate to a local before the null check means a concurrent removal
            // cannot leave a null to invoke; the sender is null because the class is static.
            EventHandler handler = HostController.statusChanged;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
            // Logs a localized format string with the port as its argument.
            Trace.WriteLine(string.Format(GetLocalizedText(19090), GlobalConfig.WebHost.Config.Port));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StopHost()
        {
            // The host is stopped first and then disposed, each step skipped when no host is held.
            object hostToStop = HostController.host;
            if (hostToStop != null)
            {
                StopNancyHost(hostToStop);
            }
            object hostToDispose = HostController.host;
            if (hostToDispose != null)
            {
                DisposeNancyHost(hostToDispose);
            }
            HostController.host = null;
            SetRunning(false);
            // The event is raised even when no host existed, so listeners get a notification from
            // every StopHost call.
            EventHandler handler = HostController.statusChanged;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int RegisterName(object name)
        {
            // Known names return their first index; with the list ["a", "b"], "b" returns 1, while
            // "c" is appended and returns 3 - 1 = 2, so repeat calls with one name always yield
            // the same index.
            if (GetRegistry().Contains((string)name))
            {
                return GetRegistry().IndexOf((string)name);
            }
            GetRegistry().Add((string)name);
            return GetRegistryCount(GetRegistry()) - 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StopNancyHost(object nancyHost)
        {
            ((NancyHost)nancyHost).Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeNancyHost(object nancyHost)
        {
            ((NancyHost)nancyHost).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUrlReservations(object configuration, object reservations)
        {
            ((HostConfiguration)configuration).UrlReservations = (UrlReservations)reservations;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ConcatStrings(object first, object second)
        {
            return (string)first + (string)second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetRegistryCount(object registry)
        {
            return ((List<string>)registry).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRewriteLocalhost(object configuration, bool value)
        {
            ((HostConfiguration)configuration).RewriteLocalhost = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCreateUrlReservations(object reservations, bool value)
        {
            ((UrlReservations)reservations).CreateAutomatically = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetLocalizedText(int id)
        {
            return Resources2.StringResources.GetString(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies()
        {
            Account.Startup.Bootstrapper2.Warmup();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static HostController()
        {
            // Dependencies are warmed up before the list is created; Registry is get-only, so this
            // is its single assignment.
            InitializeDependencies();
            HostController.Registry = new List<string>();
        }
    }
}
