using System.Windows;
using System.Windows.Controls;
using DanmakuRelated;

namespace PeldeRen.Client.Pages.Applets
{
    /// <summary>
    /// Interaction logic for EditRelatedApplet.xaml: the comment sources of the playing video.
    /// </summary>
    public partial class EditRelatedApplet : UserControl
    {
        private readonly RelatedDanmakuViewModel _viewModel = new RelatedDanmakuViewModel();

        public EditRelatedApplet()
        {
            this.InitializeComponent();
            this.DataContext = _viewModel;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadRelatedDetailsAsync();
        }
    }
}
