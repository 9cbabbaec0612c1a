using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using log4net;

namespace PeldeRen.Client.Pages.Library {
    /// <summary>
    /// ByName is 0 and is the value a default-valued field holds.
    /// </summary>
    public enum GroupingType {
        ByName,
        ByDuration,
        ByFolder
    }
}
