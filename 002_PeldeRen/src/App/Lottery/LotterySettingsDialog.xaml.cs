using System;
using System.Linq;
using System.Windows;
using PeldeRen.Client.AppWindow.Tv;

namespace App.Lottery
{
    /// <summary>
    /// Draws one entry at random from the comments the lottery settings collected.
    /// </summary>
    internal partial class LotterySettingsDialog : Window
    {
        private static readonly Random random = new Random();
        private readonly LotteryDanmaku[] candidates;

        public LotterySettingsDialog(LotterySettings settings)
        {
            InitializeComponent();
            // The start time and the filter narrow the comments; by user, each user counts once.
            var entries = settings.UserData.Where(d => settings.TimeMode == TimeMode.FromStart || d.CreatedTime >= settings.FromTime)
                .Where(d => string.IsNullOrEmpty(settings.Filter) || (d.Message ?? string.Empty).Contains(settings.Filter));
            candidates = (settings.PickMode == PickMode.ByUser ? entries.GroupBy(d => d.UserId).Select(g => g.First()) : entries).ToArray();
            CountTextBlock.Text = candidates.Length.ToString();
            DrawButton.IsEnabled = candidates.Length > 0;
        }

        private void DrawButton_Click(object sender, RoutedEventArgs e)
        {
            var winner = candidates[random.Next(candidates.Length)];
            WinnerTextBlock.Text = winner.UserId + Environment.NewLine + winner.Message;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
