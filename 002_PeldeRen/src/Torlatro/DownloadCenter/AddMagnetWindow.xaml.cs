/*
 * Dialog for adding a magnet link, driven by the injected view model. The constructor starts the
 * view model's auto-parse without awaiting it. The view model can later close the window with a
 * true result through CloseAction, while the close button cancels the view model's token and
 * returns false.
 */
using Torlatro.Injection.ModernUI;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Torlatro.DownloadCenter
{
    /// <summary>
    /// AddMagnetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddMagnetWindow : InjectedModernWindow
    {
        private readonly AddMagnetWindowViewModel _addMagnetWindowViewModel;
        public AddMagnetWindow(AddMagnetWindowViewModel addMagnetWindowViewModel)
        {
            InitializeComponent();
            _addMagnetWindowViewModel = addMagnetWindowViewModel;
            _addMagnetWindowViewModel.CloseAction = () =>
            {
                CloseAsync();
            };
            DataContext = addMagnetWindowViewModel;
            _ = _addMagnetWindowViewModel.StartAutoParse();
        }

        /// <summary>
        /// Polls every 100 ms until the window has been activated, so DialogResult is not set
        /// before the window is shown.
        /// </summary>
        private async void CloseAsync()
        {
            while (!HackedInNow)
            {
                await Task.Delay(100);
            }
            DialogResult = true;
            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Signals the view model's cancellation before closing with a false result.
            _addMagnetWindowViewModel.Cancellation.Cancel();
            DialogResult = false;
            Close();
        }

        private bool HackedInNow = false;
        private void Window_Activated(object sender, EventArgs e)
        {
            HackedInNow = true;
        }
    }
}
