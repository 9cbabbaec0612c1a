/*
 * Creates the video settings page and gives it a new VideoKernelSettingsPageViewModel, one per
 * page instance, as its binding source.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldeRen.Client.Pages.Settings
{
    /// <summary>
    /// Interaction logic for Video.xaml
    /// </summary>
    public partial class Video : UserControl
    {
        public Video()
        {
            InitializeComponent();
            this.DataContext = new VideoKernelSettingsPageViewModel();
        }
    }
}
