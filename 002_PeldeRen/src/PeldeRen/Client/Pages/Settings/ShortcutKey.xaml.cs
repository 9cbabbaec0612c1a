/*
 * Settings page code-behind that loads its XAML, then sets a new ShortcutKeyViewModel as
 * DataContext.
 */
using System.Windows.Controls;

namespace PeldeRen.Client.Pages.Settings
{
    /// <summary>
    /// ShortcutKey.xaml 的交互逻辑
    /// </summary>
    public partial class ShortcutKey : UserControl
    {
        public ShortcutKey()
        {
            InitializeComponent();

            DataContext = new ShortcutKeyViewModel();
        }
    }
}
