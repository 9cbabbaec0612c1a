/*
 * Modal dialog that loads one media file, then waits for playback to start. The constructor starts
 * the load without awaiting it. Text and numeric progress from the load manager update the label
 * and animate the progress bar. After a successful load, the home frame navigates to the player,
 * and the dialog polls the player kernel once per second until it reports Playing. The dialog
 * result is true only when playback starts. It is false when loading fails, when the kernel
 * errors, ends or stops, or when the configured buffer wait runs out.
 */
namespace PeldeRen.Client.AppWindow
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media.Animation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Zensatec.Configuration;
    using Zensatec.ClientModel;
    using FirstFloor.ModernUI.Windows.Controls;
    using PeldeRen.Client.Properties;
    using Torlatro.EventService;
    using Torlatro.EventService.Event;
    using Torlatro.Injection.ModernUI;
    using System.IO;
    using Zensatec.Entity.ServiceEntity;
    using Torlatro.Injection;
    using global::App.Player;

    /// <summary>
    /// LoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingWindow : InjectedModernDialog
    {
        readonly String _videoPath;

        [InjectAttribute]
        public ILoadManager LoadManager { get; set; }

        [InjectAttribute]
        public IFrameHelperManager FrameHelperManager { get; set; }

        [InjectAttribute]
        public IContext CurrentContext { get; set; }


        public LoadingWindow(String filePath)
        {
            _videoPath = filePath;
            InitializeComponent();
            Buttons = null;
            // CurrentContext is read here in the constructor, so it must already be set by this
            // point. Network loads show no file name in the title.
            if (CurrentContext.GetLoadType() != LoadType.Network)
            {
                Title = $"{Properties.Resources.LoadingWindow} - {Path.GetFileName(filePath)}";
            }
            else
            {
                Title = Properties.Resources.LoadingWindow;
            }
            // Not awaited, so the constructor returns while loading continues.
            StartLoadingFile();
        }

        async Task StartLoadingFile()
        {
            bool loadState = await LoadManager.LoadMediaFile(_videoPath, 
                x => textProgress.Text = x, 
                value =>
                {
                    // Each reported value starts an 800 ms animation toward it, replacing any
                    // animation still running.
                    DoubleAnimation animation = new DoubleAnimation(value, TimeSpan.FromMilliseconds(800));
                    progressBar.BeginAnimation(RangeBase.ValueProperty, animation);
                });
            
            // A failed load closes the dialog with false before any navigation.
            if (!loadState)
            {
                this.DialogResult = false;
                this.Close();
                return;
            }

            PlayerInputControl.NavigateToPlayer(FrameHelperManager.HomeFrame as FirstFloor.ModernUI.Windows.Controls.ModernFrame, CurrentContext.CurrentUri.IsBigScreenUri());
            this.DialogResult = await WaitingPlayerStartup();
            this.Close();
        }

        async Task<Boolean> WaitingPlayerStartup()
        {
            while (CurrentContext.PlayerKernel.Status != Zensatec.Player.MediaStatus.Playing)
            {
                // Error, Ended and Stopped end the wait at once, after the message box is
                // dismissed.
                if (CurrentContext.PlayerKernel.Status == Zensatec.Player.MediaStatus.Error
                    || CurrentContext.PlayerKernel.Status == Zensatec.Player.MediaStatus.Ended
                    || CurrentContext.PlayerKernel.Status == Zensatec.Player.MediaStatus.Stopped)
                {
                    await new MessageBoxEvent(Properties.Resources.LoadingFailedMessage, "等待缓冲失败", MessageBoxButton.OK).Invoke(null);
                    return false;
                }

                await Task.Delay(1000);
                this.wait_loading_times++;
                // After four seconds without playback the bar switches to indeterminate. The
                // timeout logic below is skipped for the first six polls.
                if (this.wait_loading_times == 4)
                    this.progressBar.IsIndeterminate = true;
                if (this.wait_loading_times < 6)
                    continue;

                // File loads that do not come from the local video server skip the timeout, so
                // they keep waiting until the kernel status changes.
                if (CurrentContext.GetLoadType() == LoadType.File
                    && CurrentContext.CurrentUri?.IsLocalVideoServer() != true) // 尝试检测是否播放本地直链视频发送器
                {
                    this.textProgress.Text = "正在缓冲视频数据...";
                    continue;
                }

                // With BufferWaitingTime 10, poll 6 shows 10 seconds left, and poll 16 stops the
                // kernel and returns false.
                var waitLeftTime = GlobalConfig.Connection.Config.BufferWaitingTime + 6 - wait_loading_times;
                this.textProgress.Text =$"缓冲缓存需要更多时间，这可能是由于开启了弹幕防剧透导致无法从源站跳略对应集数的弹幕，请设置跳略周话弹幕偏移量以获得更加精准的防剧透支持，或稍候： (约剩余{waitLeftTime}秒)";
                if (wait_loading_times >= GlobalConfig.Connection.Config.BufferWaitingTime + 6)
                {
                    CurrentContext.PlayerKernel.Stop();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counts one-second polls across the single wait in this dialog's life.
        /// </summary>
        private int wait_loading_times;
    }
}
