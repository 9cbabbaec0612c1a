using FirstFloor.ModernUI.Windows.Controls;
using Dlna.Discovery;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace App.Dashboard {
    internal partial class DashboardWindow : ModernWindow {
        private readonly DlnaDevicesViewModel _viewModel;

        public DashboardWindow(DlnaDevicesViewModel viewModel) {
            this._viewModel = viewModel;
            this.InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against the shared view
            // model.
            this.DataContext = this._viewModel;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Reuses the refresh handler so a device search starts as soon as the window opens.
            this.RefreshButton_Click(sender, e);
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
        /// <summary>
        /// Each run lets discovery go on for twelve seconds and then stops it; awaiting the delay
        /// instead of blocking keeps the window responsive meanwhile.
        /// </summary>
        private async void RefreshButton_Click(object sender, RoutedEventArgs e) {
            this._viewModel.LoadDevices();
            await Task.Delay(TimeSpan.FromSeconds(12));
            this._viewModel.StopSearching();
        }
    }
}
