// Stand-in for FirstFloor.ModernUI.Windows.Controls.ModernWindow.
using System.Windows;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernWindow : Window
    {
    }
}
