/*
 * Shows the current player kernel's subtitle tracks and lets the user switch tracks, load a
 * subtitle file or open a search window. It also edits a saved, comma-separated list of preferred
 * subtitle names. RefreshSubtitleList fills _currentTrackInfos, and a later switch looks the
 * chosen id up in that list. The load and search paths wait two seconds and then refresh.
 * Switching to a non-default track and Reset both save through ApplyButton_Click, which tidies the
 * text box and writes it to GlobalConfig.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Player;
using FirstFloor.ModernUI;
using PeldeRen.Client.AppWindow;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using PeldeRen.Client.Player;
using Torlatro.EventService;
using Microsoft.Win32;

namespace SubtitleSettings
{
    internal partial class SubtitlePanelControl : InjectedUserControl
    {
        [Inject]
        public IContext Context { get; set; }

        [Inject]
        public ILoadManager LoadManager { get; set; }

        [Inject]
        public IFrameHelperManager FrameHelperManager { get; set; }

        /// <summary>
        /// Tracks from the last refresh. SwitchButton_Click looks the selected id up in this list.
        /// </summary>
        private List<TrackInfo> _currentTrackInfos;

        public SubtitlePanelControl()
        {
            // Fills the injected properties before the XAML is built, so Context and the managers
            // are set by the time UserControl_Loaded runs.
            this.Inject();
            InitializeComponent();
        }

        private void RefreshSubtitleList()
        {
            if (Context.PlayerKernel is IPlayerKernel kernel && kernel.SupportLoadSubtitle)
            {
                SubtitlePanel.Visibility = Visibility.Visible;
                NotSupportPanel.Visibility = Visibility.Collapsed;

                // 开始刷新列表。
                _currentTrackInfos = Context.PlayerKernel.GetSubtitleList();
                // When the list is empty, ItemsSource is left unchanged and only the switch button
                // is hidden.
                if (_currentTrackInfos.Count > 0)
                {
                    SubtitleList.ItemsSource = _currentTrackInfos;

                    var selectedSubtitleId = Context.PlayerKernel.SubtitleId;
                    // This selects by value, so the list item whose value equals the kernel's
                    // current subtitle id is highlighted.
                    SubtitleList.SelectedValue = selectedSubtitleId;
                    SwitchButton.Visibility = Visibility.Visible;
                }
                else
                {
                    SwitchButton.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                SubtitlePanel.Visibility = Visibility.Collapsed;
                NotSupportPanel.Visibility = Visibility.Visible;
            }
        }

        #region UI event handling

        private async void SwitchButton_Click(object sender, RoutedEventArgs e)
        {
            var selectedSubtitleId = SubtitleList.SelectedValue as int?;

            if (Context.PlayerKernel != null && selectedSubtitleId.HasValue)
            {
                Context.PlayerKernel.SubtitleId = selectedSubtitleId.Value;

                // Single throws if no track, or more than one track, in the last refreshed list
                // has this id.
                var subtitle = _currentTrackInfos.Single(t => t.Id == selectedSubtitleId.Value);

                var currentPrefer = PreferTextBox.Text;
                if (!subtitle.IsDefault)
                {
                    // This is a case-insensitive substring test. With preferences "eng", choosing
                    // track "chi" gives "eng,chi", which is then saved. Choosing "ENG" adds
                    // nothing.
                    if (currentPrefer.IndexOf(subtitle.Name, StringComparison.CurrentCultureIgnoreCase) < 0)
                    {
                        // With an empty preference box this gives ",chi". ApplyButton_Click then
                        // strips the leading comma.
                        currentPrefer += "," + subtitle.Name;
                        PreferTextBox.Text = currentPrefer;
                        ApplyButton_Click(sender, e);
                    }
                }

                // The log entry is written on every switch, even when the name was already
                // preferred.
                await EventHub.Enqueue<string>("Log", "自动优先设置字幕：" + subtitle.Name, null);
            }
        }

        private async void LoadSubtitleButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = "Subtitle Files|*.ssa;*.ass;*.srt|All Files|*.*";
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                if (FrameHelperManager.IsSubtitleFileSupported(dialog.FileName))
                {
                    // Playback is paused around the load and resumed afterwards. The two-second
                    // delay gives the kernel time to list the new track before the refresh.
                    await EventHub.Enqueue<PlayerControlEvent>("PlayerControl", PlayerControlEvent.Pause, null);
                    await LoadManager.LoadSubtitleFile(dialog.FileName);
                    await EventHub.Enqueue<PlayerControlEvent>("PlayerControl", PlayerControlEvent.Play, null);
                    await Task.Delay(TimeSpan.FromSeconds(2));
                    RefreshSubtitleList();
                }
                else
                {
                    await new MessageBoxEvent("字幕文件格式不受支持。" + dialog.FileName, "打开字幕",
                        MessageBoxButton.OK).Invoke(null);
                }
            }
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // Strips whitespace, then ASCII and full-width commas, from both ends. For example,
            // ",eng,chi，" becomes "eng,chi".
            PreferTextBox.Text = PreferTextBox.Text.Trim().Trim(',', '，');

            GlobalConfig.Video.Config.PreferredSubtitleName = PreferTextBox.Text;
            GlobalConfig.Video.Save();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://help.example/subtitle");
        }

        private async void SearchSubtitleButton_Click(object sender, RoutedEventArgs e)
        {
            // The window opens as a dialog. The list refresh runs after it closes and two seconds
            // have passed.
            new SearchSubtitleWindow().ShowDialogEx();
            await Task.Delay(TimeSpan.FromSeconds(2));
            RefreshSubtitleList();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the box and applying saves an empty preference.
            PreferTextBox.Text = string.Empty;
            ApplyButton_Click(sender, e);
        }

        #endregion UI event handling

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loads the saved preferences into the box before the track list is built.
            PreferTextBox.Text = GlobalConfig.Video.Config.PreferredSubtitleName;
            RefreshSubtitleList();
        }
    }
}
