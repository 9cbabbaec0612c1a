// Stand-in for FirstFloor.ModernUI.Windows.Controls.ModernButton: the code and XAML use it as a plain button.
using System.Windows.Controls;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernButton : Button
    {
    }
}
