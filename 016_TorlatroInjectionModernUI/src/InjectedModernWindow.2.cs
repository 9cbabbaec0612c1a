using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.Injection;

namespace Torlatro.Injection.ModernUI
{
    /// <summary>
    /// Represents a window that has been injected with dependencies.
    /// </summary>
    public class InjectedModernWindow : ModernWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InjectedModernWindow"/> class.
        /// </summary>
        public InjectedModernWindow()
        {
            ((IInjectable)this).Inject();
        }
    }
}
