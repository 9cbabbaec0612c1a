/*
 * Code-behind for a WPF user control; its constructor only loads the layout defined in the XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldeRen.Client.Pages
{
    /// <summary>
    /// FilterPage.xaml 的交互逻辑
    /// </summary>
    public partial class FilterPage : UserControl
    {
        public FilterPage()
        {
            InitializeComponent();
        }
    }
}
