using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.Injection;

namespace Torlatro.Injection.ModernUI
{
    /// <summary>
    /// Represents a dialog window that has been injected with dependencies.
    /// </summary>
    public class InjectedModernDialog : ModernDialog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InjectedModernDialog"/> class.
        /// </summary>
        public InjectedModernDialog()
        {
            ((IInjectable)this).Inject();
        }
    }
}
