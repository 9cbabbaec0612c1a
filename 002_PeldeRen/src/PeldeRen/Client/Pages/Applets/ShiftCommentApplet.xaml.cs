using System.Windows;
using System.Windows.Controls;
using PeldeRen.Client.Player;

namespace PeldeRen.Client.Pages.Applets
{
    /// <summary>
    /// Interaction logic for ShiftCommentApplet.xaml
    /// </summary>
    public partial class ShiftCommentApplet : UserControl
    {
        private readonly IVideoPlayerViewModel _vm;
        public ShiftCommentApplet(IVideoPlayerViewModel vm)
        {
            this.InitializeComponent();
            _vm = vm;
        }

        private void ChangeByBtnClick(object sender, RoutedEventArgs e)
        {
            // Each button carries its step in seconds; 0 resets.
            _vm.ShiftCommentsCommand.Execute(((Button)sender).CommandParameter);
        }
    }
}
