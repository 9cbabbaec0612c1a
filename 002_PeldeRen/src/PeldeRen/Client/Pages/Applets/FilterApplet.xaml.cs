/*
 * Code-behind for a WPF user control; its constructor only loads the control's XAML-defined
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldeRen.Client.Pages.Applets
{
    /// <summary>
    /// FilterApplet.xaml 的交互逻辑
    /// </summary>
    public partial class FilterApplet : UserControl
    {
        public FilterApplet()
        {
            InitializeComponent();
        }
    }
}
