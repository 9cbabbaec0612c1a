// Stand-in for FirstFloor.ModernUI.Presentation.LinkCollection: an observable list of links.
using System.Collections.ObjectModel;

namespace FirstFloor.ModernUI.Presentation
{
    public class LinkCollection : ObservableCollection<Link>
    {
    }
}
