using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Microsoft.Shell;
using PeldeRen.Client.Pages;
using ServiceBindings;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Log;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Player;

namespace PeldeRen.Client
{
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// True when the program runs as a packaged (store) app.
        /// </summary>
        public static bool IsUwp => PackageIdentity.IsUwp;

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

            ServiceBootstrapper.RegisterServices();
            PlayerRegister.RegisterInjection();
            GlobalConfig.Connection.Load();
            // The download centre starts its engine and resumes the saved tasks from the start.
            InjectionContext.Default.GetObject<Torlatro.DownloadCenter.DownloadCenterViewModel>();

            MainWindow = new MainWindow();
            MainWindow.ContentRendered += OnMainWindowContentRendered;
            MainWindow.Show();
        }

        private async void OnMainWindowContentRendered(object sender, EventArgs e)
        {
            // By now the home page has loaded and named its frame; its view model runs the start work
            // (files from the command line, log-in, library, background commands).
            var homeFrame = InjectionContext.Default.GetObject<IFrameHelperManager>().HomeFrame as ContentControl;
            if ((homeFrame?.Content as FrameworkElement)?.DataContext is WelcomeViewModel welcome)
                await welcome.InitializeLibrary();
        }

        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // The first entry is the program path; the rest are files or links to open.
            new LoadEvent(args.Skip(1).ToArray()).Invoke(null);
            MainWindow?.Activate();
            return true;
        }
    }
}
