using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PeldeRen.Client.AppWindow.Tv;

namespace LotteryDraw
{
    /// <summary>
    /// Draws a winner from the collected comments under the chosen lottery settings.
    /// </summary>
    internal class LotterySettingsDialog : Window
    {
        private readonly LotterySettings settings;
        private readonly Random random = new Random();
        private readonly TextBlock resultTextBlock = new TextBlock { Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap };

        public LotterySettingsDialog(LotterySettings settings)
        {
            this.settings = settings;
            Width = 400;
            Height = 200;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var drawButton = new Button { Content = "抽选", Margin = new Thickness(10) };
            drawButton.Click += DrawButton_Click;
            var panel = new StackPanel();
            panel.Children.Add(resultTextBlock);
            panel.Children.Add(drawButton);
            Content = panel;
        }

        private void DrawButton_Click(object sender, RoutedEventArgs e)
        {
            // FromStart and Manual keep every comment; FromTime only those sent after the time.
            var candidates = settings.UserData
                .Where(x => settings.TimeMode != TimeMode.FromTime || x.CreatedTime >= settings.FromTime)
                .Where(x => string.IsNullOrEmpty(settings.Filter) || (x.Message ?? "").Contains(settings.Filter))
                .ToList();
            // By user, each user counts once however many comments they sent.
            if (settings.PickMode == PickMode.ByUser)
                candidates = candidates.GroupBy(x => x.UserId).Select(g => g.First()).ToList();
            if (candidates.Count == 0)
            {
                resultTextBlock.Text = "";
                return;
            }
            var winner = candidates[random.Next(candidates.Count)];
            resultTextBlock.Text = winner.UserId + Environment.NewLine + winner.Message;
        }
    }
}
