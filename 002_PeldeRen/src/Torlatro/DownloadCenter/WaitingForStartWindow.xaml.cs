/*
 * Waits for a streamer to reach its begin state. Loading the window starts the wait, a speed
 * callback keeps the text current, and the window closes itself when the wait returns, fails or is
 * cancelled. IsSuccessed tells the opener whether streaming began.
 */
using System;
using System.Windows;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Zensatec.Download;

namespace Torlatro.DownloadCenter
{
    /// <summary>
    /// Waits until the streamed download has begun, showing its speed; cancel stops the streamer.
    /// </summary>
    public partial class WaitingForStartWindow : InjectedModernWindow
    {
        private readonly IStreamer streamer;

        public WaitingForStartWindow(IStreamer streamer)
        {
            InitializeComponent();
            this.streamer = streamer;
        }

        public bool IsSuccessed { get; private set; }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text is set through the Dispatcher so the callback can update it from any
                // thread. Speed is divided by 1024, so 2048 shows as 2 KB/s.
                await streamer.EnsureBeginStatus(speed => Dispatcher.Invoke(() => SpeedText.Text = $"{speed / 1024} KB/s"));
                // Success is recorded only when no cancel was requested, so a wait that returns
                // after Cancel counts as a failure.
                IsSuccessed = !streamer.IsCancellationRequested;
            }
            catch (Exception ex)
            {
                Logger.Warning(ex);
                // A failure cancels the streamer and leaves IsSuccessed false.
                streamer.RequestCancel();
            }
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            streamer.RequestCancel();
            Close();
        }
    }
}
