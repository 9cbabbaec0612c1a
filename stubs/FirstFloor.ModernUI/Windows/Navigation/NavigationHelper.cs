// Stand-in for FirstFloor.ModernUI.Windows.Navigation.NavigationHelper: finds the frame around an element.
using System.Windows;
using System.Windows.Media;
using FirstFloor.ModernUI.Windows.Controls;

namespace FirstFloor.ModernUI.Windows.Navigation
{
    public static class NavigationHelper
    {
        // A null name gives the nearest enclosing frame, else the nearest one of that name.
        public static ModernFrame FindFrame(string name, FrameworkElement context)
        {
            DependencyObject current = context;
            while (current != null)
            {
                if (current is ModernFrame frame && (name == null || frame.Name == name))
                    return frame;
                current = (current is Visual ? VisualTreeHelper.GetParent(current) : null) ?? LogicalTreeHelper.GetParent(current);
            }
            return null;
        }
    }
}
