/*
 * Settings page whose XAML bindings resolve against a new DownloadingViewModel created with each
 * page instance.
 */
namespace PeldeRen.Client.Pages.Settings
{
    using System.Windows.Controls;

    public partial class Downloading : UserControl
    {
        public Downloading()
        {
            InitializeComponent();
            
            DataContext = new DownloadingViewModel();
        }

    }
}
