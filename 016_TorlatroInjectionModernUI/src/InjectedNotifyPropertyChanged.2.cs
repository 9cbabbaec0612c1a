using FirstFloor.ModernUI.Presentation;
using Torlatro.Injection;

namespace Torlatro.Injection.ModernUI
{
    /// <summary>
    /// An implementation of <c>INotifyPropertyChanged</c> that can have dependencies injected.
    /// </summary>
    public abstract class InjectedNotifyPropertyChanged : NotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InjectedNotifyPropertyChanged"/> class.
        /// </summary>
        public InjectedNotifyPropertyChanged()
        {
            ((IInjectable)this).Inject();
        }
    }
}
