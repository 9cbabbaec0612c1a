/*
 * Code-behind for a control with no logic beyond loading its markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldeRen.Client.Pages.Applets
{
    /// <summary>
    /// Interaction logic for CommentAppearanceApplet.xaml
    /// </summary>
    public partial class CommentAppearanceApplet : UserControl
    {
        public CommentAppearanceApplet()
        {
            InitializeComponent();
        }
    }
}
