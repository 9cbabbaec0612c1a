/*
 * Turns key presses and mouse-wheel turns on the player view into player commands, volume changes
 * and queued events. HandleKeyDown reads the pressed key and, for many keys, whether Ctrl is held
 * (through IsControlPressed). It then runs a command fetched from playerHost, sends an event
 * through EventHub or EventBaseExtension, or changes local controls such as the comment toggle and
 * the input area. The text box txtInput takes priority: while it has focus, keys go to it and not
 * to the player. The other handlers keep the watermark in step with the text box and open the
 * comment-filter menu.
 */
using Zensatec.Configuration;
using Zensatec.Player;
using PeldeRen.Client.Pages.Applets;
using PeldeRen.Client.Player;
using Torlatro.EventService;
using Torlatro.Injection.ModernUI;
using SubtitleSettings;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TabPages;


namespace App.Player;

internal partial class PlayerInputControl : InjectedUserControl
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void HandleKeyDown(object sender, KeyEventArgs e)
    {
        // A blocked player ends here without setting e.Handled, so the key keeps routing to other
        // handlers.
        if (IsInputBlocked(playerHost))
        {
            return;
        }
        // Escape leaves the text box by moving focus to the settings button; any other key while
        // the box is focused returns early, so typed letters such as C or J reach the box instead
        // of firing shortcuts.
        if (e.Key == Key.Escape && IsElementFocused(txtInput))
        {
            FocusElement(btnSettings);
            return;
        }
        if (IsElementFocused(txtInput))
        {
            return;
        }
        // There is no return here, so this key still reaches the e.Handled line at the end.
        if (e.Key == Key.Escape && IsFullScreen(playerHost))
        {
            ExecuteCommand(GetExitFullScreenCommand(playerHost), null);
        }
        if (e.Key == Key.Capital || e.Key == Key.C)
        {
            // The check state is flipped before ToggleCommentsOnOff is called, so that handler
            // runs with the new state already set.
            SetIsChecked(MenuCommentOn, !GetIsChecked(MenuCommentOn));
            ToggleCommentsOnOff(MenuCommentOn, e);
        }
        if (e.Key == Key.Left)
        {
            if (IsControlPressed(e))
            {
                ExecuteCommand(GetSeekBackwardFarCommand(playerHost), null);
            }
            else
            {
                ExecuteCommand(GetSeekBackwardCommand(playerHost), null);
            }
        }
        if (e.Key == Key.Right)
        {
            if (IsControlPressed(e))
            {
                ExecuteCommand(GetSeekForwardFarCommand(playerHost), null);
            }
            else
            {
                ExecuteCommand(GetSeekForwardCommand(playerHost), null);
            }
        }
        if (e.Key == Key.Up)
        {
            RaiseVolume();
        }
        if (e.Key == Key.Down)
        {
            LowerVolume();
        }
        // On a US layout Oem4 and Oem6 are the bracket keys; they pass opposite signs (+1/+5
        // versus -1/-5), with Ctrl giving the larger step.
        if (e.Key == Key.Oem4)
        {
            if (IsControlPressed(e))
            {
                ExecuteCommand(GetShiftCommentsCommand(playerHost), 5);
            }
            else
            {
                ExecuteCommand(GetShiftCommentsCommand(playerHost), 1);
            }
        }
        if (e.Key == Key.Oem6)
        {
            if (IsControlPressed(e))
            {
                ExecuteCommand(GetShiftCommentsCommand(playerHost), -5);
            }
            else
            {
                ExecuteCommand(GetShiftCommentsCommand(playerHost), -1);
            }
        }
        // Comma and period pass signed speed steps of 0.5, or 2 with Ctrl; the slash key (Oem2)
        // passes 0.
        if (e.Key == Key.OemComma)
        {
            if (IsControlPressed(e))
            {
                ExecuteCommand(GetSpeedCommand(playerHost), -2);
            }
            else
            {
                ExecuteCommand(GetSpeedCommand(playerHost), -0.5);
            }
        }
        if (e.Key == Key.OemPeriod)
        {
            if (IsControlPressed(e))
            {
                ExecuteCommand(GetSpeedCommand(playerHost), 2);
            }
            else
            {
                ExecuteCommand(GetSpeedCommand(playerHost), 0.5);
            }
        }
        if (e.Key == Key.Oem2)
        {
            ExecuteCommand(GetSpeedCommand(playerHost), 0);
        }
        // F1 and F2 shift subtitles by -0.1 and +0.1, and F3 passes 0.
        if (e.Key == Key.F1)
        {
            ExecuteCommand(GetShiftSubtitleCommand(playerHost), -0.1);
        }
        if (e.Key == Key.F2)
        {
            ExecuteCommand(GetShiftSubtitleCommand(playerHost), 0.1);
        }
        if (e.Key == Key.F3)
        {
            ExecuteCommand(GetShiftSubtitleCommand(playerHost), 0);
        }
        if (e.Key == Key.F)
        {
            ExecuteCommand(GetNextFrameCommand(playerHost), null);
        }
        if (e.Key == Key.J)
        {
            // The argument is true if frame capture is unsupported, Ctrl is held, or PreferNative
            // is set. For example, with capture supported, no Ctrl and PreferNative false, it is
            // false.
            ExecuteCommand(GetScreenshotCommand(playerHost), !SupportsFrameCapture(playerHost) || IsControlPressed(e) || GlobalConfig.SaveScreen.Config.PreferNative);
        }
        if (e.Key == Key.K)
        {
            EventBaseExtension.Invoke(new TabPageItem(GetString(20232), new SwitchAudioTrackApplet()));
        }
        if (e.Key == Key.L)
        {
            if (IsControlPressed(e))
            {
                ExecuteCommand(GetSubtitleOnOffCommand(playerHost), null);
            }
            else
            {
                EventBaseExtension.Invoke(new TabPageItem(GetString(20244), new SubtitlePanelControl()));
            }
        }
        if (e.Key == Key.H)
        {
            ExecuteCommand(GetSubtitleOnOffCommand(playerHost), null);
        }
        // Prior and Next are Page Up and Page Down, grouped with the media track keys.
        if (e.Key == Key.Prior || e.Key == Key.MediaPreviousTrack)
        {
            ExecuteCommand(GetPreviousCommand(playerHost), null);
        }
        if (e.Key == Key.Next || e.Key == Key.MediaNextTrack)
        {
            ExecuteCommand(GetNextCommand(playerHost), null);
        }
        if (e.Key == Key.Return)
        {
            // Ctrl+Enter toggles the input area and pairs it with playback: showing the area
            // queues Pause, and hiding it through the settings-button handler queues Play. Plain
            // Enter toggles full screen.
            if (IsControlPressed(e))
            {
                if (GetVisibility(InputAreaGrid) != Visibility.Visible)
                {
                    ShowInputAreaAndFocus(sender, null);
                    EventHub.Enqueue(GetString(13260), PlayerControlEvent.Pause);
                }
                else
                {
                    HandleSettingsButton(sender, null);
                    EventHub.Enqueue(GetString(13260), PlayerControlEvent.Play);
                }
            }
            else if (IsFullScreen(playerHost))
            {
                ExecuteCommand(GetExitFullScreenCommand(playerHost), null);
            }
            else
            {
                ExecuteCommand(GetEnterFullScreenCommand(playerHost), null);
            }
        }
        if (e.Key == Key.Space || e.Key == Key.MediaPlayPause)
        {
            // Only these three states toggle play and pause; any other status runs the start
            // command instead.
            if (GetMediaStatus(playerHost) == MediaStatus.Playing || GetMediaStatus(playerHost) == MediaStatus.Paused || GetMediaStatus(playerHost) == MediaStatus.NothingSpecial)
            {
                ExecuteCommand(GetPlayPauseCommand(playerHost), null);
            }
            else
            {
                ExecuteCommand(GetStartCommand(playerHost), null);
            }
        }
        // This branch does nothing unless videoHost has a current media item.
        if (e.Key == Key.D1 || e.Key == Key.D2 || e.Key == Key.D3 || e.Key == Key.D4)
        {
            if (GetCurrentMedia(videoHost) != null)
            {
                // Size is a struct, so scaling this local copy does not change the media.
                // Convert.ToInt32 rounds to the nearest whole number and sends halves to the even
                // one: 1280x720 becomes 640x360 on D1, 1920x1080 on D3, and 2560x1440 on D4. A
                // width of 15 on D1 gives 7.5, which rounds to 8.
                System.Drawing.Size size = GetVideoSize(GetCurrentMedia(videoHost));
                if (e.Key == Key.D1)
                {
                    size.Width = Convert.ToInt32(size.Width * 0.5);
                    size.Height = Convert.ToInt32(size.Height * 0.5);
                    EventHub.Enqueue(GetString(20082), GetString(20256));
                }
                else if (e.Key == Key.D2)
                {
                    EventHub.Enqueue(GetString(20082), GetString(20272));
                }
                else if (e.Key == Key.D3)
                {
                    size.Width = Convert.ToInt32(size.Width * 1.5);
                    size.Height = Convert.ToInt32(size.Height * 1.5);
                    EventHub.Enqueue(GetString(20082), GetString(20284));
                }
                else if (e.Key == Key.D4)
                {
                    size.Width = Convert.ToInt32(size.Width * 2);
                    size.Height = Convert.ToInt32(size.Height * 2);
                    EventHub.Enqueue(GetString(20082), GetString(20300));
                }
                // The size is sent unchanged for D2.
                EventHub.Enqueue(GetString(12550), size);
            }
        }
        // Every key that gets this far is marked handled, including keys that matched no branch.
        e.Handled = true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void HandleMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // A delta of zero falls into the else branch and lowers the volume. e.Handled is never set
        // here.
        if (e.Delta > 0)
        {
            RaiseVolume();
        }
        else
        {
            LowerVolume();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateWatermarkVisibility(object sender, TextChangedEventArgs e)
    {
        // Hidden keeps the watermark's layout space when text is present, unlike Collapsed.
        SetVisibility(textWatermark, IsNullOrEmpty(GetText(txtInput)) ? (Visibility.Visible) : (Visibility.Hidden));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnCommentFilterClick(object sender, RoutedEventArgs e)
    {
        // If no context menu is attached, the click does nothing.
        if (GetContextMenu(btnCommentFilter) != null)
        {
            SetIsOpen(GetContextMenu(btnCommentFilter), true);
        }
    }

    static bool IsControlPressed(object args)
    {
        // The Control bit is tested alone, so Ctrl+Shift or Ctrl+Alt also count as Ctrl being
        // pressed.
        return (GetModifiers(GetKeyboardDevice(args)) & ModifierKeys.Control) == ModifierKeys.Control;
    }
}
