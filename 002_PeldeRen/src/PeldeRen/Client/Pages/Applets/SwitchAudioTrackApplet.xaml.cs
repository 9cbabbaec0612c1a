/*
 * Lets the user switch the audio track and the audio output device of the injected context's
 * player kernel. On load it fills the track list, selects the current track and hides the switch
 * button when there are no tracks. It also fills a device tree from the kernel's audio modules if
 * the kernel implements ISwitchAudio. The button clicks write the chosen track index or device
 * back to the kernel.
 */
namespace PeldeRen.Client.Pages.Applets
{
    using System.Linq;
    using System.Windows;
    using Zensatec.ClientModel;
    using Zensatec.Player;
    using Torlatro.EventService;
    using Torlatro.Injection;
    using Torlatro.Injection.ModernUI;

    /// <summary>
    /// SwitchAudioTrackApplet.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchAudioTrackApplet : InjectedUserControl
    {
        [Inject]
        public IContext Context { get; set; }

        public SwitchAudioTrackApplet()
        {
            this.InitializeComponent();
        }

        private void SwitchAudioTrackApplet_OnLoaded(object sender, RoutedEventArgs e)
        {
            var context = this.Context;
            // Without a kernel, both the list and the tree are left unfilled.
            if (context.PlayerKernel == null)
            {
                return;
            }

            var audioTrackList = context.PlayerKernel.GetAudioTrackList();
            if (audioTrackList.Count <= 0)
            {
                // An empty track list collapses the button, so no index can be applied.
                this.SwitchButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.AudioTrackList.ItemsSource = audioTrackList;
                var audioTrackIndex = context.PlayerKernel.AudioTrackIndex;
                this.AudioTrackList.SelectedValue = audioTrackIndex;
            }
            
            var audioModules = (this.Context.PlayerKernel as ISwitchAudio)?.GetAudioModules();
            if (audioModules != null)
            {
                // Modules with a null or empty device list are removed in place, so the tree shows
                // only modules that offer at least one device.
                audioModules.RemoveAll(m => m.AudioDevices == null || !m.AudioDevices.Any());
                this.DevicesTreeView.ItemsSource = audioModules;
            }

        }

        private async void SwitchButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (this.Context.PlayerKernel != null)
            {
                var audioTrack = this.AudioTrackList.SelectedValue;
                // Only an int selection is applied; with nothing selected, both the assignment and
                // the event are skipped.
                if (audioTrack is int n)
                {
                    this.Context.PlayerKernel.AudioTrackIndex = n;
                    await EventHub.Enqueue("PeldeRen.Client.Pages.Applets.SwitchAudioTrackApplet.SwitchButton_OnClick",
                        "切换音轨");
                }
            }
        }

        /// <summary>
        /// This is null whenever the selected tree node is not a device, such as a module, which
        /// keeps the device button disabled.
        /// </summary>
        private AudioDevice selectedAudioDevice;

        private void DevicesTreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is AudioDevice device)
            {
                this.selectedAudioDevice = device;
                this.SwitchDeviceButton.IsEnabled = true;
            }
            else
            {
                this.selectedAudioDevice = null;
                this.SwitchDeviceButton.IsEnabled = false;
            }
        }

        private void SwitchDeviceButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (this.selectedAudioDevice != null)
            {
                var switchAudio = this.Context.PlayerKernel as ISwitchAudio;
                // For kernels without ISwitchAudio, the click does nothing.
                switchAudio?.SetAudioOutput(this.selectedAudioDevice);
            }
        }
    }
}
