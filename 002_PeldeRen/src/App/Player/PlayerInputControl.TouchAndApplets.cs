/*
 * Turns touch drags on the player into seeking or volume changes, and handles the mouse and button
 * events of the overlay's input bar for this partial user control. A drag is measured against
 * `startPoint`, and volume against `baseProgress`; this code only reads those two fields. The
 * outcome of each move is written to `gestureState` and `pendingValue`. The mouse handlers swap
 * the visibility of the controller, the thin bottom progress bar and the input bar. Most button
 * handlers open an applet by wrapping a new applet instance in a `TabPageItem` keyed by an event
 * name and invoking it.
 */
using Zensatec.ClientModel;
using FirstFloor.ModernUI;
using PeldeRen.Client.AppWindow;
using PeldeRen.Client.Pages.Applets;
using Torlatro.EventService;
using Torlatro.Injection.ModernUI;
using SubtitleSettings;
using System;
using System.Windows;
using System.Windows.Input;
using TabPages;

namespace App.Player
{
    /// <summary>
    /// PlayerInputControl.xaml 的交互逻辑
    /// </summary>
    internal partial class PlayerInputControl : InjectedUserControl
    {
        private void OnTouchMove(object sender, TouchEventArgs e)
        {
            // Throttles the handler: a move arriving less than 100 ms after the last handled one
            // is dropped, measured with millisecond tick counts.
            if (Environment.TickCount - lastTapTime2 < 100)
                return;
            lastTapTime2 = Environment.TickCount;
            // Offsets are taken from where the gesture started, not from the previous move, so
            // `dx` and `dy` grow over the whole drag.
            var p = e.GetTouchPoint(PlayerGrid).Position;
            double dy = p.Y - startPoint.Y;
            double dx = p.X - startPoint.X;

            //判断方向
            if (Math.Abs(dx) > 15 && Math.Abs(dx) >= Math.Abs(dy))
            {
                //水平方向
                if (startPoint.X >= PlayerHost.ActualWidth * 5 / 6)
                {
                    // A horizontal drag that began in the rightmost sixth of the player is
                    // ignored; with a width of 1200 that is any start X of 1000 or more.
                    gestureState = GestureState.Ignored;
                    return;
                }

                bool forward = dx > 0;
                // The edge zone is the outer 3% in the drag direction; with a width of 1000, a
                // forward drag stops at X ≥ 970 and a backward one at X ≤ 30.
                bool atEdge = forward
                    ? p.X >= PlayerHost.ActualWidth * 0.97
                    : p.X <= PlayerHost.ActualWidth * 0.03;
                if (atEdge)
                {
                    // At the edge no seek happens; the gesture resets to None and a hint is shown
                    // instead.
                    gestureState = GestureState.None;
                    EventHub.Enqueue(EventNames.AppEvent.Player.ShowProgessHint, "Reached the edge of the screen", null);
                    return;
                }

                // The start height picks the sensitivity: fine (0.05) in the top 35%, coarse (0.4)
                // in the bottom 35%, and 0.2 between them.
                double speed = 0.2;
                if (startPoint.Y < PlayerHost.ActualHeight * 0.35)
                    speed = 0.05;
                if (startPoint.Y > PlayerHost.ActualHeight * 0.65)
                    speed = 0.4;

                // Progress is a fraction from 0 to 1. For example, Progress 0.5 with dx 300, width
                // 1200 and speed 0.2 gives 0.5 + 0.25 × 0.2 = 0.55, then it is clamped into [0,
                // 1].
                pendingValue = playerHost.Progress + dx / PlayerHost.ActualWidth * speed;
                if (pendingValue > 1)
                    pendingValue = 1;
                else if (pendingValue < 0)
                    pendingValue = 0;
                playerHost.SeekProgressCommand.Execute(-pendingValue);
                gestureState = forward ? GestureState.SeekForward : GestureState.SeekBackward;
            }
            else if (Math.Abs(dy) > 15 && Math.Abs(dy) > Math.Abs(dx))
            {
                // The first 15 px are a dead zone, and the rest is taken as a fraction of the
                // height, capped at 0.5, so ×200 adds at most 100 volume points. With height 800
                // and |dy| 215: 200 / 800 = 0.25, which gives 50 points.
                double changeValue = Math.Min((Math.Abs(dy) - 15) / PlayerHost.ActualHeight, 0.5);
                if (dy < 0)
                {
                    // A negative `dy` means the finger moved up, because WPF Y grows downward.
                    gestureState = GestureState.VolumeUp;
                    playerHost.Volume = Math.Min(baseProgress + (int)(changeValue * 200), 100);
                }
                else
                {
                    gestureState = GestureState.VolumeDown;
                    // The volume is clamped to 0–100 and always measured from `baseProgress`, not
                    // from the current volume.
                    playerHost.Volume = Math.Max(baseProgress - (int)(changeValue * 200), 0);
                }
                EventHub.Enqueue(EventNames.AppEvent.Player.ShowProgessHint, playerHost.VolumeText, null);
            }
            else
            {
                // A move of 15 px or less on both axes leaves the direction undecided and clears
                // any pending seek value.
                pendingValue = 0;
                gestureState = GestureState.Undetermined;
            }
        }

        #region Mouse and Moving events
        private void ShowControlsOnMouseMove(object sender, MouseEventArgs e)
        {
            // Showing the full controller hides the thin bottom progress bar, and hiding it brings
            // the bar back.
            Controller.Visibility = Visibility.Visible;
            BottomProgressBar.Visibility = Visibility.Collapsed;
            InputAreaGrid.Visibility = Visibility.Visible;
        }
        private void HideControlsOnMouseMove(object sender, MouseEventArgs e)
        {
            Controller.Visibility = Visibility.Collapsed;
            BottomProgressBar.Visibility = Visibility.Visible;
            InputAreaGrid.Visibility = Visibility.Collapsed;
        }
        private void ShowInputAreaAndFocus(object sender, MouseEventArgs e)
        {
            InputAreaGrid.Visibility = Visibility.Visible;
            // Makes the input bar visible and gives keyboard focus to its text box.
            txtInput.Focus();
        }
        #endregion

        #region Input bar move events
        private void HandleSettingsButton(object sender, MouseEventArgs e)
        {
            // Collapses the input bar, activates the main window, then moves focus to the settings
            // button.
            InputAreaGrid.Visibility = Visibility.Collapsed;
            Application.Current.MainWindow.Activate();
            btnSettings.Focus();
        }
        #endregion

        #region Input bar events

        private void UpdateToggleInputArea(object sender, RoutedEventArgs e)
        {
            // The button's Tag string holds the toggle state, so Tag must be non-null and set to
            // "Expanded" or something else.
            if (ToggleInputAreaButton.Tag.ToString() == "Expanded")
            {
                // Collapsed: only a 15 px strip remains, and TopGrid shrinks to match it.
                InputAreaGrid.Height = 15;
                TopGrid.Height = InputAreaGrid.Height;

                //Set visibility to retract
                InputAreaGridCenterGrid.Visibility = Visibility.Collapsed;

                ToggleInputAreaButton.Tag = "Collapsed";
                ToggleInputAreaButton.Content = "\uE100";
                ToggleInputAreaButton.ToolTip = "Show input area";
            }
            else
            {
                // Expanded: the bar is 60 px and TopGrid is 15 px taller, leaving room for the
                // strip.
                InputAreaGrid.Height = 60;
                TopGrid.Height = InputAreaGrid.Height + 15;

                InputAreaGridCenterGrid.Visibility = Visibility.Visible;

                ToggleInputAreaButton.Tag = "Expanded";
                ToggleInputAreaButton.Content = "\uE119";
                ToggleInputAreaButton.ToolTip = "Hide input area";
            }
        }
        private void NotifyPlayerRequested(object sender, RoutedEventArgs e)
        {
            // Asks for the player controls through the event hub, with no payload.
            EventHub.Enqueue<object>(EventNames.AppEvent.Player.ShowControl, null, null);
        }

        private void OpenCommentAppearance(object sender, RoutedEventArgs e)
        {
            new TabPageItem(EventNames.AppEvent.Applet.CommentAppearance, new CommentAppearanceApplet()).Invoke(null);
        }

        private void OpenFilter(object sender, RoutedEventArgs e)
        {
            new TabPageItem(EventNames.AppEvent.Applet.CommentFilter, new FilterApplet()).Invoke(null);
        }

        private void OpenMiscApplet(object sender, RoutedEventArgs e)
        {
            new TabPageItem(EventNames.AppEvent.Applet.RelatedList, new SubtitlePanelControl()).Invoke(null);
        }

        private void OpenSwitchAudioTrack(object sender, RoutedEventArgs e)
        {
            new TabPageItem(EventNames.AppEvent.Applet.AudioTrackTemporary, new SwitchAudioTrackApplet()).Invoke(null);
        }

        private void OpenShiftAudio(object sender, RoutedEventArgs e)
        {
            // Applets that adjust playback receive `playerHost`; the comment, filter and list
            // applets are created without it.
            new TabPageItem(EventNames.AppEvent.Applet.AudioDelayTemporary, new ShiftAudioApplet(playerHost)).Invoke(null);
        }

        private void OpenShiftComment(object sender, RoutedEventArgs e)
        {
            new TabPageItem(EventNames.AppEvent.Applet.CommentTemporary, new ShiftCommentApplet(playerHost)).Invoke(null);
        }

        private void OpenSearchSubtitleWindow(object sender, RoutedEventArgs e)
        {
            // Opens the subtitle search window as a dialog through `ShowDialogEx`.
            Window window = new SearchSubtitleWindow();
            window.ShowDialogEx();
        }

        private void OpenShiftSubtitle(object sender, RoutedEventArgs e)
        {
            new TabPageItem(EventNames.AppEvent.Applet.DanmakuTemporary, new ShiftSubtitleApplet(playerHost)).Invoke(null);
        }

        private void OpenPlaybackRate(object sender, RoutedEventArgs e)
        {
            new TabPageItem(EventNames.AppEvent.Applet.PlaybackRateTemporary, new PlaybackRateApplet(playerHost)).Invoke(null);
        }

        private void OpenAspectRatio(object sender, RoutedEventArgs e)
        {
            new TabPageItem(EventNames.AppEvent.Applet.AspectRatioTemporary, new AspectRatioApplet(playerHost)).Invoke(null);
        }

        private void OpenCommentList(object sender, RoutedEventArgs e)
        {
            new TabPageItem(EventNames.AppEvent.Applet.CommentList, new CommentListApplet()).Invoke(null);
        }

        private async void OpenAppletAsync(object sender, RoutedEventArgs e)
        {
            // Queues the applet opening on the current dispatcher instead of running it inline;
            // otherwise it opens the same applet as `OpenEditRelated`.
            await System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeAsync(() => {
                new TabPageItem(EventNames.AppEvent.Applet.EditRelatedList, new EditRelatedApplet()).Invoke(null);
            });
        }

        private void OpenEditRelated(object sender, RoutedEventArgs e)
        {
            new TabPageItem(EventNames.AppEvent.Applet.EditRelatedList, new EditRelatedApplet()).Invoke(null);
        }
        #endregion
    }
}
