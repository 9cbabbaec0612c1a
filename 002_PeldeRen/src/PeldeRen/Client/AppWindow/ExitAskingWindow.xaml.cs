/*
 * Dialog that asks how closing the application should proceed. Each button sets ContinueExit and
 * closes the window, and the caller reads that value after the window closes: true means exit,
 * false means minimize and null means cancel.
 */
using Zensatec.Configuration;
using System.Windows;
using System.Windows.Controls;

namespace PeldeRen.Client.AppWindow
{
    /// <summary>
    /// ExitAskingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExitAskingWindow : Torlatro.Injection.ModernUI.InjectedModernWindow
    {
        public ExitAskingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This stays null when the window is closed without pressing a button.
        /// </summary>
        public bool? ContinueExit { get; private set; } = null;

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so an indeterminate state counts as unchecked.
            if (RememberCheckBox.IsChecked == true)
            {
                GlobalConfig.Appearance.Config.ExitMode = ApplicationExitMode.Minimize;
                // Saving right away keeps the remembered exit mode for later exits.
                GlobalConfig.Appearance.Save();
            }

            ContinueExit = false;
            this.Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (RememberCheckBox.IsChecked == true)
            {
                GlobalConfig.Appearance.Config.ExitMode = ApplicationExitMode.Exit;
                GlobalConfig.Appearance.Save();
            }

            ContinueExit = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel never stores a remembered choice, even when the checkbox is ticked.
            ContinueExit = null;
            this.Close();
        }
    }
}
