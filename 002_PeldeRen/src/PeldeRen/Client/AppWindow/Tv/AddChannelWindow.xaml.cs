/*
 * Dialog for adding a user channel: it binds a new ChannelDraft, validates name and URL on Add,
 * asks for confirmation, then submits the trimmed values, the selected hours and the current
 * user's id and token through the injected TvManager. Success closes with DialogResult true;
 * Cancel closes with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ChannelModels;
using Zensatec.ClientModel;
using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client.AppWindow.Tv
{
    // AddChannelWindow.xaml 的交互逻辑
    public partial class AddChannelWindow : InjectedModernWindow
    {
        private ChannelDraft channelDraft;

        [Inject]
        public ITvManager TvManager { get; set; }
        [Inject]
        public IUserManager UserManager { get; set; }

        public AddChannelWindow() : base()
        {
            InitializeComponent();
            channelDraft = new ChannelDraft();
            // Set after InitializeComponent so the XAML bindings resolve against this draft.
            this.DataContext = channelDraft;
        }

        private async void AddButton_OnClick(object sender, RoutedEventArgs e)
        {
            var dc = channelDraft;
            // Whitespace-only names fail; length is counted after trimming, so "  abc  " counts as
            // 3.
            if (string.IsNullOrWhiteSpace(dc.Name) || dc.Name.Trim().Length > 50)
            {
                ModernDialog.ShowMessage("请输入1~50长度内的频道名", "", MessageBoxButton.OK);
                return;
            }
            // ".M3U8" is rejected too, since the suffix check ignores case.
            if (string.IsNullOrWhiteSpace(dc.Url) || !Uri.IsWellFormedUriString(dc.Url, UriKind.Absolute) ||
                         dc.Url.EndsWith(".m3u8",StringComparison.InvariantCultureIgnoreCase))
            {
                ModernDialog.ShowMessage("请输入合法的Http/Https开头的非m3u格式的流地址", "", MessageBoxButton.OK);
                return;
            }
            // ShowMessage returns bool?, so No or closing the dialog both cancel.
            if (ModernDialog.ShowMessage("确定提交吗？", "添加频道", MessageBoxButton.YesNo) != true)
            {
                return;
            }
            try
            {
                // Disabled during the await to block repeat submissions; only the failure path
                // re-enables it, because success closes the window.
                AddButton.IsEnabled = false;
                await this.TvManager.AddUserChannel(dc.Name.Trim(), dc.Url.Trim(),dc.SelectedTimeLength.Hour,
                    this.UserManager.Status.UserId, this.UserManager.Status.Token);
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception exception)
            {
                ModernDialog.ShowMessage("无法添加频道" + Environment.NewLine + exception.ToString(), "出错", MessageBoxButton.OK);
                // restore ui state
                AddButton.IsEnabled = true;
            }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
