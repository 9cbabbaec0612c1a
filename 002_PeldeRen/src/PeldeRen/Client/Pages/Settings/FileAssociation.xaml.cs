/*
 * Code-behind for the file-association settings page: it builds the view and gives it a new
 * FileAssociationViewModel as its data context.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldeRen.Client.Pages.Settings
{
    /// <summary>
    /// Interaction logic for FileAssociation.xaml
    /// </summary>
    public partial class FileAssociation : UserControl
    {
        public FileAssociation()
        {
            InitializeComponent();
            this.DataContext = new FileAssociationViewModel();
        }
    }
}
