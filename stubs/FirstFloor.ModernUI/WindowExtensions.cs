// Stand-in for FirstFloor.ModernUI.WindowExtensions (modified ModernUI): modal show owned by the active window.
using System.Linq;
using System.Windows;

namespace FirstFloor.ModernUI
{
    public static class WindowExtensions
    {
        public static bool? ShowDialogEx(this Window window)
        {
            var application = Application.Current;
            if (application != null)
            {
                var owner = application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? application.MainWindow;
                if (owner != null && owner != window && owner.IsVisible)
                    window.Owner = owner;
            }
            return window.ShowDialog();
        }
    }
}
