/*
 * Code-behind for a control that forwards button clicks to the player view model's audio-shift
 * command, passing each clicked button's CommandParameter unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using PeldeRen.Client.Player;

namespace PeldeRen.Client.Pages.Applets
{
    /// <summary>
    /// Interaction logic for ShiftAudioApplet.xaml
    /// </summary>
    public partial class ShiftAudioApplet : UserControl
    {
        private readonly IVideoPlayerViewModel _vm;
        public ShiftAudioApplet(IVideoPlayerViewModel vm)
        {
            this.InitializeComponent();
            // The view model is stored without a null check, so a null argument only fails later,
            // on the first click.
            _vm = vm;
        }

        private void ChangeByBtnClick(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            _vm.ShiftAudioCommand.Execute(
                    btn.CommandParameter
                );
        }
    }
}
