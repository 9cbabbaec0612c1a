/*
 * Code-behind for a control that forwards button clicks to the player view model's aspect-ratio
 * command, passing each clicked button's CommandParameter unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using PeldeRen.Client.Player;

namespace PeldeRen.Client.Pages.Applets
{
    /// <summary>
    /// Interaction logic for AspectRatioApplet.xaml
    /// </summary>
    public partial class AspectRatioApplet : UserControl
    {
        private readonly IVideoPlayerViewModel _vm;
        public AspectRatioApplet(IVideoPlayerViewModel vm)
        {
            this.InitializeComponent();
            _vm = vm;
        }

        private void ToggleAspectRatio(object sender, RoutedEventArgs e)
        {
            // The cast throws InvalidCastException if this handler is wired to anything other than
            // a Button.
            Button btn = (Button)sender;
            _vm.ChangeAspectRatioCommand.Execute(
                    btn.CommandParameter
                );
        }
    }
}
