/*
 * Restores the main window's startup state and saves it again at shutdown. On load, command-line
 * arguments that pass the ClickHelper filter are checked against flags looked up from string
 * resources. Saved appearance settings then choose a maximised window or a restored position and
 * size. ShutdownContext carries the window, its bounds, the maximised flag and the download center
 * into a two-stage shutdown that ends by clearing isPendingRefresh.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Zensatec.Configuration;
using PeldeRen.Client.Player;
using Torlatro.DownloadCenter;
using Torlatro.EventService;
using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client {
    /// <summary>
    ///     MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : InjectedModernWindow {

        private async void Window_Loaded(object sender, RoutedEventArgs e) {
            var args = Environment.GetCommandLineArgs()
                .Where(ClickHelper.Instance.MatchesFilter)
                .ToArray();

            // The first three flags each end loading when matched, so any later flag and every
            // saved setting is ignored once one of them hits.
            if (args.Contains(Resources2.StringResources.GetString(68790))) {
                await HideMainWindow();
                return;
            }

            if (args.Contains(Resources2.StringResources.GetString(10338))) {
                await MaximizeMainWindow();
                return;
            }

            if (args.Contains(Resources2.StringResources.GetString(10226))) {
                await MinimizeMainWindow();
                return;
            }

            if (args.Contains(Resources2.StringResources.GetString(10288))) {
                dialogResult = true;
            }

            // Setting dialogResult does not return, unlike the flags above, so the remembered size
            // and position below are still applied.
            if (GlobalConfig.Appearance.Config.StartAsMinized) {
                dialogResult = true;
            }

            if (!GlobalConfig.Appearance.Config.IsRememberWindowSize) return;

            if (GlobalConfig.Appearance.Config.IsWindowMaximized) {
                await MaximizeMainWindow();
                return;
            }

            var left = GlobalConfig.Appearance.Config.WindowLeft;
            var top = GlobalConfig.Appearance.Config.WindowTop;
            var width = GlobalConfig.Appearance.Config.WindowWidth;
            var height = GlobalConfig.Appearance.Config.WindowHeight;

            // Rejects saved bounds that would put the window too far off the work area. With width
            // 800 on a 1920-wide work area, left must lie between -400 and 1840. Top must be at
            // least 0 and at most the work area height minus a tenth of the window height. On
            // rejection the window keeps its default placement.
            if (left < 0 - width / 2
                || top < 0
                || left > SystemParameters.WorkArea.Width - width / 10
                || top > SystemParameters.WorkArea.Height - height / 10) {
                return;
            }

            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        private async Task SaveWindowStateAsync(Rectangle rect, bool isMaximized) {
            // Nothing is written when remembering is off, which matches Window_Loaded ignoring
            // these values in that case.
            if (!GlobalConfig.Appearance.Config.IsRememberWindowSize) return;

            GlobalConfig.Appearance.Config.IsWindowMaximized = isMaximized;
            GlobalConfig.Appearance.Config.WindowLeft = rect.Left;
            GlobalConfig.Appearance.Config.WindowTop = rect.Top;
            GlobalConfig.Appearance.Config.WindowWidth = rect.Width;
            GlobalConfig.Appearance.Config.WindowHeight = rect.Height;
            GlobalConfig.Appearance.Save();
        }

        private sealed class ShutdownContext {
            public MainWindow owner;
            public Rectangle windowBounds;
            public bool isMaximized;
            public DownloadCenterViewModel downloadCenter;

            internal void RunShutdownSequence() {
                // This event is waited on alone, so it finishes before the parallel batch below
                // starts.
                Task.WaitAll(
                    EventHub.Enqueue(Resources2.StringResources.GetString(21058), new object(), null)
                );

                Task.WaitAll(
                    EventHub.Enqueue(Resources2.StringResources.GetString(13260), PlayerControlEvent.Stop, null),
                    owner.SaveWindowStateAsync(windowBounds, isMaximized),
                    Task.Run(
                        () => ClickHelper.Instance.ResetState()
                    ),
                    Task.Run(
                        () => ShutdownDownloadCenter()
                    )
                );

                // Cleared only after every task in the batch has finished. Task.WaitAll rethrows
                // any task's failure as an AggregateException, which skips this line.
                owner.isPendingRefresh = false;
            }

            internal void ShutdownDownloadCenter() {
                // The null check lets shutdown go ahead when no download center was assigned.
                downloadCenter?.Shutdown();
            }
        }
    }
}
