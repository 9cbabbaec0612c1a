// Stand-in for Hardcodet.Wpf.TaskbarNotification.BalloonIcon; callers cast the number, so the values stay.
namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3
    }
}
