/*
 * Partial class that drives the player's applet panel and its full-screen modes. Each shown applet
 * is pushed onto appletHistory, and going back either steps through that history or closes the
 * panel. Full screen first checks playerHost.IsInFullScreen, then either moves DmCanvas into a
 * separate window for network big-screen sources or hosts RootGrid in a PlayerDialog.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CanvasOverlay;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using FirstFloor.ModernUI;
using PeldeRen.Client.Player;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using TabPages;
using FullScreenPlayer;

namespace App.Player
{
    internal partial class PlayerInputControl : InjectedUserControl
    {
        #region 小程序

        /// <summary>
        /// 更新小程序框架
        /// </summary>
        private async Task ShowAppletAsync(TabPageItem arg)
        {
            // An applet whose content has the same runtime type as an open one is neither pushed
            // nor reloaded.
            if (IsAppletOpen(arg.GetContent().GetType()))
            {
                return;
            }

            appletHistory.Push(arg);
            AppletTitleTextBlock.Text = arg.Title;
            AppletGrid.Content = null;
            AppletGrid.Content = arg.GetContent();
            playerHost.IsAppletExpanding = true;
        }

        private async Task NavigateBackAsync(object obj)
        {
            // With history left, go back one applet; with none, close the panel with a null
            // argument.
            if (appletHistory.Count > 0)
            {
                await ShowPreviousAppletAsync(obj);
            }
            else
            {
                await CloseAppletAsync(null);
            }
        }

        #endregion

        #region 全屏

        // ReSharper disable once AsyncVoidMethod
        private async void FullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            Logger.Info("启动页面内播放窗口");
            // This guard keeps a second click from opening another window or dialog while one is
            // active.
            if (playerHost.IsInFullScreen)
            {
                return;
            }

            if (Context.GetLoadType() == LoadType.Network
                && MatchResultExtensions.IsBigScreenUri(Context.CurrentUri))
            {
                // A WPF element can have only one logical parent, so DmCanvas is detached before
                // CanvasControlWindow takes it.
                PlayerGrid.Children.Remove(DmCanvas);
                BottomGrid.Visibility = Visibility.Collapsed;
                //弹窗播放
                CanvasControlWindow canvasWindow = new CanvasControlWindow(DmCanvas);
                playerHost.IsInFullScreen = true;
                canvasWindow.Show();
                canvasWindow.Closed += new EventHandler(CanvasWindow_Closed);
                return;
            }

            await ShowPreviousAppletAsync(null);
            Content = null;
            btnRestore.Visibility = Visibility.Visible;
            // 隐藏全屏按钮
            btnFullScreen.Visibility = Visibility.Hidden;
            // 全屏播放
            PlayerDialog playerDialog = new PlayerDialog(
                RootGrid,
                new KeyEventHandler(HandleKeyDown),
                playerHost);
            playerHost.IsInFullScreen = true;
            playerDialog.ShowDialogEx();
            await ShowPreviousAppletAsync(null);
            // These steps run only after ShowDialogEx returns, so the full-screen flag stays true
            // while the dialog is open.
            playerHost.IsInFullScreen = false;
            hL9gHw4m3H(this, e);
        }

        #endregion
    }
}
