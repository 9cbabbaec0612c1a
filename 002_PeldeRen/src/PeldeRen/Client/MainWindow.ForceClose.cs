/*
 * Gives the window a force-close event handler and a nested ClickHelper whose static delegate
 * fields hold shared state, and which traces button clicks and tests strings against a prefix
 * looked up from resources.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Torlatro.Injection.ModernUI;
using log4net;

namespace PeldeRen.Client
{
    /// <summary>
    ///     MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : InjectedModernWindow
    {
        private void HandleForceClose(object sender, RoutedEventArgs e)
        {
            ForceClose();
        }

        [Serializable]
        private sealed partial class ClickHelper
        {
            /// <summary>
            /// ResetState clears only the three delegate fields below, so this shared instance
            /// survives a reset.
            /// </summary>
            public static readonly ClickHelper Instance = new ClickHelper();
            public static RoutedEventHandler LoadedHandler;
            public static Action PendingAction;
            public static Func<string, bool> NameMatcher;

            internal void HandleButtonClick(object sender, RoutedEventArgs e)
            {
                // Clicks whose original source is not a ButtonBase are silently ignored.
                var button = e.OriginalSource as ButtonBase;
                if (button != null)
                    Trace.WriteLine(string.Format(LookupLocalizedText(68740), button.Name, button.Content));
            }

            internal void ResetState()
            {
                LoadedHandler = null;
                PendingAction = null;
                NameMatcher = null;
            }

            internal bool MatchesFilter(string arg)
            {
                // A null arg throws here because StartsWith is called on it directly; the prefix
                // is looked up again on every call.
                return arg.StartsWith(LookupLocalizedText(21186));
            }

            private static string LookupLocalizedText(int id)
            {
                return Resources2.StringResources.GetString(id);
            }
        }
    }
}
