/*
 * Handles keyboard and mouse-wheel input for the player's controls: key presses in the comment box
 * send the typed text through playerHost's command, and wheel steps change playerHost.Volume. Each
 * action then enqueues an EventHub event, either resuming playback or pushing the new volume text
 * as a message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torlatro.EventService;
using Torlatro.DmEngine;
using PeldeRen.Client.Player;

namespace App.Player
{
    partial class PlayerInputControl
    {
        private async void txtComment_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape is checked before the blank-text test, so it always calls
            // HandleSettingsButton and resumes play, even with an empty box.
            if (e.Key== Key.Escape)
            {
              HandleSettingsButton(sender, null);
              await EventHub.Enqueue("PlayerControl", PlayerControlEvent.Play);
            }
            else if (string.IsNullOrWhiteSpace(txtInput.Text))
            {
               
            }
            else if (e.Key== Key.Return)
            {
              // Message must be set before Execute, because the command receives currentDanmaku
              // itself.
              currentDanmaku.Message = txtInput.Text;
              playerHost.SendCommentCommand.Execute(currentDanmaku);
              await EventHub.Enqueue("PlayerControl", PlayerControlEvent.Play);
              HandleSettingsButton(sender, null);
            }
            
        }

        private async void OnVolumeDownWheel(object sender, MouseWheelEventArgs e)
        {
            // Steps down by 5 but clamps at 0, e.g. 3 becomes 0 rather than -2.
            if (playerHost.Volume - 5 >= 0)
            {
               playerHost.Volume = playerHost.Volume - 5;
              await EventHub.Enqueue("MessagePushEvent", playerHost.VolumeText);
            }
            else
            {
               playerHost.Volume = 0;
              await EventHub.Enqueue("MessagePushEvent", playerHost.VolumeText);
            }
        }

        private async void OnVolumeUpWheel(object sender, MouseWheelEventArgs e)
        {
            // Clamps at 100, e.g. 97 becomes 100 rather than 102.
            if (playerHost.Volume + 5 <= 100)
            {
               var host = playerHost;
               host.Volume = host.Volume + 5;
              await EventHub.Enqueue("MessagePushEvent", playerHost.VolumeText);
            }
            else
            {
              playerHost.Volume = 100;
              await EventHub.Enqueue("MessagePushEvent", playerHost.VolumeText);
            }
        }

        private async void OnWheelReload(MouseWheelEventArgs e)
        {
            // Passes null to LoadAsync.
            await LoadAsync(null);
        }
    }
}
