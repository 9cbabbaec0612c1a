/*
 * Code-behind for the playback rate panel, where each wired button click hands that button's
 * CommandParameter, as text, to the view model's SetPlaybackRateCommand.
 */
namespace PeldeRen.Client.Pages.Applets {
    /// <summary>
    /// 播放速度面板
    /// </summary>
    public partial class PlaybackRateApplet {
        private readonly global::PeldeRen.Client.Player.IVideoPlayerViewModel _viewModel;

        public PlaybackRateApplet(global::PeldeRen.Client.Player.IVideoPlayerViewModel vm) {
            _viewModel = vm;
            InitializeComponent();
        }

        private void OnPlaybackRateButtonClick(object sender, global::System.Windows.RoutedEventArgs e) {
            // A sender that is not a Button, or a button with no CommandParameter, throws
            // NullReferenceException here.
            var rate = (sender as global::System.Windows.Controls.Button).CommandParameter.ToString();
            _viewModel.SetPlaybackRateCommand.Execute(rate);
        }
    }
}
