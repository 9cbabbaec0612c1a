/*
 * Hosts a canvas passed in from outside inside a window that is kept on top, can be maximized on
 * its current screen or shrunk to a centered half-size box, and lets the user show, hide or close
 * the overlay. Loading inserts the canvas, starts a one-second timer whose ticks are marshalled to
 * the UI thread to re-assert topmost, and maximizes the window. Closing stops that timer,
 * unregisters the hub handler and detaches the canvas. Visibility changes and stop requests are
 * published through the event hub, and any event on the tray-icon channel closes the window.
 */
using App.Lottery;
using PeldeRen.Client.AppWindow.Tv;
using PeldeRen.Client.Pages.Settings;
using PeldeRen.Client.Player;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using ModernContainers;
using PlayerOverlay;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using LiveChannelBindings;


namespace CanvasOverlay
{
    internal partial class CanvasControlWindow : Window
    {
        /// <summary>
        /// The canvas is only borrowed: it is placed in RootGrid on load and detached again on
        /// close.
        /// </summary>
        private readonly Canvas _drawingCanvas;
        private Timer _timer;

        public CanvasControlWindow(Canvas canvas)
        {
            InitializeComponent();

            // Any event on this channel closes the window; the registration is removed in
            // Window_Closing.
            EventHub.RegisterEventHandler<object>("TrayIconActivatedState", OnCloseRequested);

            _drawingCanvas = canvas;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RootGrid.Child = _drawingCanvas;
            // Due time 0 fires the first tick at once, then every 1000 ms on a thread-pool thread.
            _timer = new Timer(OnTimerTick, null, 0, 1000);
            MaximizeOnCurrentScreen();
        }

        private void MaximizeOnCurrentScreen()
        {
            var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
            Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);

            try
            {
                // Converts device pixels to device-independent units: a screen starting at 1920 px
                // with DpiX 144 gives Left 1280. Left is set before maximizing so the maximized
                // window lands on that screen.
                Left = screen.WorkingArea.Left * 96d / graphics.DpiX;
                WindowState = WindowState.Maximized;
            }
            finally
            {
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
        }
        private void RestoreToHalfScreen()
        {
            var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
            WindowState = WindowState.Normal;
            Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
            try
            {
                // Takes half the working area, then offsets by half the new size so the box is
                // centered; a 1920x1080 area at origin and 96 DPI gives 960x540 at (480, 270).
                // Width and Height are read back after being set.
                Width = screen.WorkingArea.Width * 96d / graphics.DpiX / 2;
                Height = screen.WorkingArea.Height * 96d / graphics.DpiY / 2;
                Left = screen.WorkingArea.Left * 96d / graphics.DpiX + Width / 2;
                Top = screen.WorkingArea.Top * 96d / graphics.DpiY + Height / 2;
            }
            finally
            {
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
        }

        private void OnTimerTick(object state)
        {
            // Timer callbacks run off the UI thread, so window properties must be changed through
            // the Dispatcher.
            Dispatcher.BeginInvoke(new Action(RefreshTopmost));
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            EventHub.UnregisterHandler("TrayIconActivatedState");
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
            _timer.Dispose();
            _timer = null;
            // Detaching lets the borrowed canvas be given a new parent, since a WPF element can
            // have only one.
            RootGrid.Child = null;
        }

        async void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Caps Lock toggles the canvas between shown and hidden; Escape takes the same path as
            // the Close menu item.
            if (e.Key == Key.Capital)
            {
                if (RootGrid.Child?.Visibility != Visibility.Collapsed)
                {
                    HideCanvasMenuItem_Click(sender, e);
                    return;
                }
                ShowCanvasMenuItem_Click(sender, e);
                return;
            }

            if (e.Key == Key.Escape)
            {
                CloseMenuItem_Click(sender, e);
            }
        }

        private void TitleImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        private void MaximizeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MaximizeOnCurrentScreen();
        }

        private void RestoreMenuItem_Click(object sender, RoutedEventArgs e)
        {
            RestoreToHalfScreen();
        }

        private async void ShowCanvasMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // A green border marks the visible state and red the hidden one; the check marks are
            // updated only after the hub has accepted the state change.
            RootGrid.BorderBrush = new SolidColorBrush(Colors.Green);
            RootGrid.Child.Visibility = Visibility.Visible;
            await EventHub.Enqueue<string>("OverlayStateChanged", "FullScreenWindow", null);
            ShowCanvasMenuItem.IsChecked = true;
            HideCanvasMenuItem.IsChecked = false;
        }

        private async void HideCanvasMenuItem_Click(object sender, RoutedEventArgs e)
        {
            RootGrid.BorderBrush = new SolidColorBrush(Colors.Red);
            RootGrid.Child.Visibility = Visibility.Collapsed;
            await EventHub.Enqueue<string>("OverlayStateChanged", "FullScreenWindow", null);
            HideCanvasMenuItem.IsChecked = true;
            ShowCanvasMenuItem.IsChecked = false;
        }

        async void CloseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Playback is stopped first, and the window closes only after the message box is
            // dismissed.
            await EventHub.Enqueue("PlayerControl", PlayerControlEvent.Stop, null);
            await new MessageBoxEvent("提示", "弹幕显示已停止", MessageBoxButton.OK).Invoke(null);
            Close();
        }

        private void TitleImage_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing any mouse button over the title image opens its context menu.
            TitleImage.ContextMenu.IsOpen = true;
        }

        private void CommentSettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new CommentAppearanceQuickWindow().Show();
        }
        private void FilterSettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new HostWindow(() => new Filter(), nameof(Filter)).Show();
        }
        private void CommentDelaySettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new StoryOverlayWindow().Show();
        }
        private async void LotteryMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The lottery dialogs open only when the host's selected index is 1 or 3; any other
            // index shows a warning instead. The settings dialog follows only if the lottery
            // window returns true.
            if (AppHost.GetSelectedIndex() == 1 || AppHost.GetSelectedIndex() == 3)
            {
                var win = new LotteryWindow();
                if (win.ShowDialog() == true)
                {
                    var T = new LotterySettingsDialog(win.GetSettings());
                    T.ShowDialog();
                }
                return;
            }
            await new MessageBoxEvent("警告", "已有弹弹幕正在进行", MessageBoxButton.OK).Invoke(null);
        }

        private async Task OnCloseRequested(object state)
        {
            Close();
        }

        private void RefreshTopmost()
        {
            // Switching off then on forces the window to be raised again above other topmost
            // windows on each tick.
            Topmost = false;
            Topmost = true;
        }
    }
}
