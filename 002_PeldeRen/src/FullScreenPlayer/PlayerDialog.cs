using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PeldeRen.Client.Player;

namespace FullScreenPlayer
{
    /// <summary>
    /// Full-screen window that borrows the player's panel until it closes, then gives it back.
    /// </summary>
    internal class PlayerDialog : Window
    {
        private readonly Panel panel;

        public PlayerDialog(Panel panel, KeyEventHandler keyHandler, IVideoPlayerViewModel playerHost)
        {
            this.panel = panel;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowState = WindowState.Maximized;
            Background = Brushes.Black;
            Owner = Application.Current.MainWindow;
            Content = panel;
            KeyDown += keyHandler;
            Closed += OnClosed;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // The panel can have one parent only, so it leaves this window before going back.
            Content = null;
        }
    }
}
