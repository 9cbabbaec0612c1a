/*
 * Shows, hides, maximizes and minimizes the main window, sets the title shown on its navigation
 * links, and raises balloon tips from the tray icon. The show, maximize and minimize methods first
 * make a hidden window visible before changing its WindowState. None of the methods awaits
 * anything, so each runs to completion on the calling thread.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using System.Windows.Threading;
using FirstFloor.ModernUI.Windows.Controls;
using Hardcodet.Wpf.TaskbarNotification;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client
{
    /// <summary>
    /// Application MainWindow.
    /// </summary>
    public partial class MainWindow : InjectedModernWindow
    {
        #region ShowBalloonTip
        private async Task ShowBalloonTip(ShowBalloonTipEvent arg)
        {
            // The numeric IconType is cast straight to the tray icon's BalloonIcon enum, so both
            // must share the same numbering.
            taskbarIcon.ShowBalloonTip(arg.Title, arg.Message, (BalloonIcon)arg.IconType);
        }
        #endregion

        #region ShowMainWindow
        private async Task ShowMainWindow()
        {
            if (Visibility == Visibility.Hidden)
            {
                Show();
            }

            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }

            // Activate runs last, after showing and restoring, so the window is visible and not
            // minimized when it is brought forward.
            Activate();
        }
        #endregion

        #region HideMainWindow
        private async Task HideMainWindow()
        {
            if (Visibility != Visibility.Hidden)
            {
                Hide();
            }
        }
        #endregion

        #region MaximizeMainWindow
        private async Task MaximizeMainWindow()
        {
            // A hidden window is shown first so the state change applies to a visible window.
            if (Visibility == Visibility.Hidden)
            {
                Show();
            }

            if (WindowState != WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
        }
        #endregion

        #region MinimizeMainWindow
        private async Task MinimizeMainWindow()
        {
            if (Visibility == Visibility.Hidden)
            {
                Show();
            }

            if (WindowState != WindowState.Minimized)
            {
                WindowState = WindowState.Minimized;
            }
        }
        #endregion

        #region SetMainWindowTitle
        private async Task SetMainWindowTitle(string title)
        {
            // A null title throws here; an empty or whitespace-only result falls back to a fixed
            // default below.
            var text = title.ToUpper().Trim();
            if (string.IsNullOrWhiteSpace(text))
            {
                text = "弹弹play";
            }
            else if (text.Length > 9)
            {
                text = text.Substring(0, 8) + "";
            }

            NavigationLinks.DisplayName = text;
        }
        #endregion
    }
}
