/*
 * Handles the player's menu actions: it toggles a playlist applet tab, turns on-screen comments on
 * or off, picks video files to open, and sets a color effect on the player grid. Comment changes
 * and opened files are passed on as EventHub.Enqueue messages ("MessagePushEvent", "OpenPath")
 * rather than handled here. The comment state is written to both playerHost and Context.Options.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Zensatec.Player.Effects;
using PeldeRen.Client.Pages.Applets;
using Torlatro.EventService;
using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.Injection.ModernUI;
using TabPages;

namespace App.Player
{
    /// <summary>
    /// Interaction logic for PlayerInputControl.xaml
    /// </summary>
    internal partial class PlayerInputControl : InjectedUserControl
    {
        private async void TogglePlayListApplet(object sender, RoutedEventArgs e)
        {
            // The applet opens only when none of this type is open, so repeated clicks alternate
            // between opening and closing it.
            if (!IsAppletOpen(typeof(PlayListApplet)))
            {
                await OpenAppletAsync(new TabPageItem(Resources2.StringResources.GetString(71170), new PlayListApplet()));
            }
            else
            {
                await CloseAppletAsync(null);
            }
        }

        private async void CommentOnOffButton_OnClick(object sender, RoutedEventArgs e)
        {
            var c = sender as MenuItem;
            // The menu item's checked state decides the setting. Options stores the inverse, so a
            // checked item gives IsCommentOff false.
            playerHost.IsCommentOn = c.IsChecked;

            await EventHub.Enqueue("MessagePushEvent", playerHost.IsCommentOn ? "开启了弹幕" : "关闭了弹幕", null);
            Context.Options.IsCommentOff = !playerHost.IsCommentOn;
        }

        private async void OpenButton_OnClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "打开视频";
            dialog.Filter = "视频文件（*.flv;*.mkv;*.mp4;*.mpeg;*.mpg;*.mts;*.rmvb;*.ts;*.tp;*.wmv;*.ogg;*.ogm;*.ogv）|*.flv;*.mkv;*.mp4;*.mpeg;*.mpg;*.mts;*.rmvb;*.ts;*.tp;*.wmv;*.ogg;*.ogm;*.ogv";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == true)
            {
                // All selected paths go as one array in a single OpenPath event. Nothing is sent
                // if the dialog is cancelled.
                await EventHub.Enqueue("OpenPath", dialog.FileNames, null);
            }
        }

        private async Task ApplyColorEffect(bool useDeeperColor)
        {
            // Passing false clears any existing effect. The method contains no await, so it
            // completes synchronously.
            PlayerGrid.Effect = useDeeperColor ? new DeeperColorEffect() : null;
        }
    }
}
