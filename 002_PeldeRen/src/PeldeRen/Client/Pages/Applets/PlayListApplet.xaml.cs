using System.Windows.Controls;
using System.Windows.Input;
using Torlatro.Injection;
using Zensatec.ClientModel;

namespace PeldeRen.Client.Pages.Applets
{
    /// <summary>
    /// Interaction logic for PlayListApplet.xaml: the play list; a double click plays the file.
    /// </summary>
    public partial class PlayListApplet : UserControl
    {
        public PlayListApplet()
        {
            this.InitializeComponent();
            PlayListBox.ItemsSource = InjectionContext.Default.GetObject<IPlayListManager>().PlayList;
        }

        private async void OnItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (PlayListBox.SelectedItem is string file)
                await InjectionContext.Default.GetObject<IFrameHelperManager>().LoadFile(file);
        }
    }
}
