// Stand-in for Hardcodet.Wpf.TaskbarNotification.TaskbarIcon, handed on to H.NotifyIcon.Wpf's TaskbarIcon.
using System;
using H.NotifyIcon.Core;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        // The icon lives only as a resource, never in the visual tree: create it once XAML has set it up.
        public override void EndInit()
        {
            base.EndInit();
            ForceCreate(false);
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            ShowNotification(title, message, (NotificationIcon)Enum.Parse(typeof(NotificationIcon), symbol.ToString()));
        }
    }
}
