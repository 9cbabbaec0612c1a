using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Microsoft.Shell;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Log;
using Zensatec.Configuration;
using Zensatec.Player;

namespace PeldeRen.Client
{
    public partial class App : Application, ISingleInstanceApp
    {
        private const int AppModelErrorNoPackage = 15700;

        /// <summary>
        /// True when the program runs as a packaged (store) app.
        /// </summary>
        public static bool IsUwp { get; } = HasPackageIdentity();

        public static string GetCurrentMethodName([CallerMemberName] string methodName = null)
        {
            return methodName + " ";
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Settings, cache, logs and the web host use paths relative to the program folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            var appender = new RollingFileAppender
            {
                File = Path.Combine("Logs", "PeldeRen.log"),
                AppendToFile = true,
                MaxSizeRollBackups = 5,
                Layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline%exception")
            };
            appender.ActivateOptions();
            BasicConfigurator.Configure(appender);

            if (!SingleInstance<App>.InitializeAsFirstInstance("PeldeRen.Client"))
            {
                Shutdown();
                return;
            }
            base.OnStartup(e);
            Logger.Info("Start " + typeof(App).Assembly.GetName().Version);

            PlayerRegister.RegisterInjection();
            GlobalConfig.Connection.Load();
        }

        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // The first entry is the program path; the rest are files or links to open.
            new LoadEvent(args.Skip(1).ToArray()).Invoke(null);
            MainWindow?.Activate();
            return true;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);

        private static bool HasPackageIdentity()
        {
            try
            {
                var length = 0;
                return GetCurrentPackageFullName(ref length, null) != AppModelErrorNoPackage;
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
                // Before Windows 8 there are no packages.
                return false;
            }
        }
    }
}
