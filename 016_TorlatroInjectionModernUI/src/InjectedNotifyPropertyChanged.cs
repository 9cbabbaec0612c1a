/*
 * An abstract base for ModernUI change-notifying objects that runs Inject in its constructor.
 */
using FirstFloor.ModernUI.Presentation;

namespace Torlatro.Injection.ModernUI
{
    public abstract class InjectedNotifyPropertyChanged : NotifyPropertyChanged, IInjectable
    {
        /// <summary>
        /// Each derived instance reaches Inject before its own constructor body runs.
        /// </summary>
        public InjectedNotifyPropertyChanged() : base()
        {
            this.Inject();
        }
        #region IInjectable
        public InjectionContext InjectionContext
        {
            get;
            set;
        }
        #endregion
    }
}
