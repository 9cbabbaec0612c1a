/*
 * Connects the player's input surface to the playback host, the shared comment filter config and
 * the comment appearance dialog. Mouse releases and touch releases both end in the same button
 * handler, so pause, play and full screen behave the same for mouse and touch. The filter menu
 * writes each choice to the engine's visible items and to the saved config.
 * RefreshFilterMenuChecks sets the menu back from that config. The touch handlers share start
 * point, tap time and gesture state fields: the touch-down handler records the base values and the
 * release handler acts on the gesture.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torlatro.DmEngine;
using Zensatec.Player;
using Torlatro.Injection.ModernUI;
using Zensatec.Configuration;
using Zensatec.ClientModel;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using PeldeRen.Client.Player;

namespace App.Player
{
    internal partial class PlayerInputControl : InjectedUserControl
    {
        /// <summary>
        /// Copies the typed text into currentDanmaku before the modal dialog opens and reads it
        /// back afterwards, so edits made in the dialog replace the text box contents.
        /// </summary>
        private void btnEmoji_Click(object sender, RoutedEventArgs e)
        {
            currentDanmaku.Message = txtInput.Text;
            FirstFloor.ModernUI.WindowExtensions.ShowDialogEx(new ChooseCommentAppearanceWindow(currentDanmaku));
            txtInput.Text = currentDanmaku.Message;
        }

        /// <summary>
        /// 弹幕筛选点击
        /// </summary>
        #region 弹幕筛选
        private void MenuCommentFilterClick(object sender, RoutedEventArgs e)
        {
            // The header text picks the mode, so renaming a menu header without changing these
            // strings makes its click do nothing.
            string text = (sender as MenuItem).Header.ToString();
            if (text == "顶部弹幕")
            {
                // The engine gets the inverse of IsChecked while the config stores IsChecked
                // itself, and each branch saves right away so the choice persists.
                VisualDmEngine.SetTextModeFilter(((VisualItemCollection)this.DataContext).VisualDmItems, "Top", !(sender as MenuItem).IsChecked);
                GlobalConfig.Filter.Config.SysFilterTop = (sender as MenuItem).IsChecked;
                GlobalConfig.Filter.Save();
            }
            else
            {
                if (text == "底部弹幕")
                {
                    VisualDmEngine.SetTextModeFilter(((VisualItemCollection)this.DataContext).VisualDmItems, "Bottom", !(sender as MenuItem).IsChecked);
                    GlobalConfig.Filter.Config.SysFilterBottom = (sender as MenuItem).IsChecked;
                    GlobalConfig.Filter.Save();
                }
                else
                {
                    if (text == "滚动弹幕")
                    {
                        VisualDmEngine.SetTextModeFilter(((VisualItemCollection)this.DataContext).VisualDmItems, "Normal", !(sender as MenuItem).IsChecked);
                        GlobalConfig.Filter.Config.SysFilterNormal = (sender as MenuItem).IsChecked;
                        GlobalConfig.Filter.Save();
                    }
                    else
                    {
                        if (text == "彩色弹幕")
                        {
                            VisualDmEngine.SetTextModeFilter(((VisualItemCollection)this.DataContext).VisualDmItems, "Color", !(sender as MenuItem).IsChecked);
                            GlobalConfig.Filter.Config.SysFilterColor = (sender as MenuItem).IsChecked;
                            GlobalConfig.Filter.Save();
                        }
                    }
                }
            }
        }
        #endregion
        #region 按配置同步筛选菜单的勾选状态
        /// <summary>
        /// Only sets check marks from the saved flags; it does not call the engine, so items
        /// already shown are not filtered again here.
        /// </summary>
        private void RefreshFilterMenuChecks()
        {
            this.MenuCommentFilterTop.IsChecked = GlobalConfig.Filter.Config.SysFilterTop;
            this.MenuCommentFilterBottom.IsChecked = GlobalConfig.Filter.Config.SysFilterBottom;
            this.MenuCommentFilterNormal.IsChecked = GlobalConfig.Filter.Config.SysFilterNormal;
            this.MenuCommentFilterColor.IsChecked = GlobalConfig.Filter.Config.SysFilterColor;
        }

        #endregion
        /// <summary>
        /// Player事件入口汇总
        /// </summary>
        private void OnPlayerMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.HandleMouseButton(e.ChangedButton, e.ClickCount);
        }

        private void HandleMouseButton(MouseButton button, int clickCount)
        {
            // Keyboard focus moves to the settings button on every click, before the playback
            // command runs.
            btnSettings.Focus();

            if (button == MouseButton.Left)
            {
                // Opening, buffering or playing pauses; paused or any unlisted state plays;
                // stopped, ended, error and the idle state are left as they are.
                MediaStatus status = playerHost.CurrentState;
                switch (status)
                {
                    case MediaStatus.Opening:
                    case MediaStatus.Buffering:
                    case MediaStatus.Playing:
                        playerHost.PauseCommand.Execute(null);
                        break;
                    case MediaStatus.NothingSpecial:
                    case MediaStatus.Stopped:
                    case MediaStatus.Ended:
                    case MediaStatus.Error:
                        break;
                    case MediaStatus.Paused:
                    default:
                        playerHost.PlayCommand.Execute(null);
                        break;
                }

                // A double click raises two releases, with counts 1 and 2, and each one passes
                // through the switch above, so playback toggles twice and ends where it started
                // while full screen flips once.
                if (clickCount == 2)
                {
                    if (playerHost.IsInFullScreen)
                        playerHost.RestoreCommand.Execute(null);
                    else
                        playerHost.FullScreenCommand.Execute(null);
                }
            }
            else if (button == MouseButton.Middle)
            {
                // The middle button toggles full screen as the double click does.
                if (playerHost.IsInFullScreen)
                    playerHost.RestoreCommand.Execute(null);
                else
                    playerHost.FullScreenCommand.Execute(null);
            }
        }

        /// <summary>
        /// 显示动态信息
        /// </summary>
        private Task ShowOnScreenTextAsync(String text)
        {
            // Passing IsEnabled through false on every call means anything bound to it sees a
            // change even when the grid was already enabled.
            OnScreenTextGrid.IsEnabled = false;
            OnScreenTextBlock.Text = text;
            OnScreenTextGrid.IsEnabled = true;
            // The work is synchronous, and returning a completed task lets callers await it
            // anyway.
            return Task.FromResult<int>(0);
        }

        #region 手势相关
        private void OnVideoTouchInput(object sender, TouchEventArgs e)
        {
            // On the first touch ever, the guide flag is saved and a notice is shown, and the
            // touch is consumed without recording a start point.
            if (!GlobalConfig.Guide.Config.VideoPlayerTouch)
            {
                GlobalConfig.Guide.Config.VideoPlayerTouch = true;
                GlobalConfig.Guide.Save();
                new MessageBoxEvent(System.Windows.Forms.Application.ProductName, "手势功能可以在设置-引导中关闭~现在就开始体验吧~", MessageBoxButton.OK).Invoke(null);
                return;
            }

            var touchpoint = e.GetTouchPoint(PlayerGrid);

            startPoint = touchpoint.Position;

            // The start point and volume saved here are the base for the gestures worked out
            // later.
            baseProgress = playerHost.Volume;
        }


        void OnTouchManipulation(object sender, TouchEventArgs e)
        {
            // Two releases less than 500 ms apart turn the gesture into a double tap, whatever
            // state was set before.
            if (Environment.TickCount - lastTapTime < 500)
            {
                gestureState = GestureState.DoubleTap;
            }
            lastTapTime = Environment.TickCount;

            GestureState state = gestureState;

            switch (state)
            {
                // A tap shows the controls if they are hidden and hides them otherwise.
                case GestureState.Tap:
                    if (Controller.Visibility != Visibility.Visible)
                        ShowControlsOnMouseMove(sender, null);
                    else
                        HideControlsOnMouseMove(sender, null);
                    break;

                case GestureState.SeekForward:
                case GestureState.SeekBackward:
                    // Clearing the start point stops a finished seek from serving as the base for
                    // the next gesture, and the seek goes to pendingValue.
                    startPoint = default(Point);
                    playerHost.SeekCommand.Execute(pendingValue);
                    break;

                // Volume gestures do nothing on release.
                case GestureState.VolumeUp:
                case GestureState.VolumeDown:
                    break;

                case GestureState.DoubleTap:

                    // Sent as a single left click, so it only toggles play and pause and never
                    // changes full screen.
                    HandleMouseButton(MouseButton.Left, 1);


                    break;

                case GestureState.CommentInput:
                    ShowInputAreaAndFocus(null, null);
                    break;

                default:
                    break;
            }


        }
        #endregion


    }
}
