/*
 * Window code that binds a new subtitle search view model and closes itself when its close button
 * is clicked.
 */
using Torlatro.Injection.ModernUI;
using System.Net.Http;

namespace PeldeRen.Client.AppWindow
{
    /// <summary>
    /// SearchSubtitleWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SearchSubtitleWindow : InjectedModernWindow
    {
        public SearchSubtitleWindow()
        {
            InitializeComponent();
            // Each window creates its own view model.
            DataContext = new SubtitleSearchViewModel();
        }

        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
