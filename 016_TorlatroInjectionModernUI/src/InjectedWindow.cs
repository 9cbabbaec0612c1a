/*
 * A standard WPF window that runs Inject on itself during construction.
 */
using System.Windows;

namespace Torlatro.Injection.ModernUI
{
    public class InjectedWindow:Window,IInjectable
    {
        public InjectedWindow() : base()
        {
            this.Inject();
        }
        #region IInjectable
        /// <summary>
        /// A plain get/set auto-property that satisfies IInjectable.
        /// </summary>
        public InjectionContext InjectionContext
        {
            get;
            set;
        }
        #endregion
    }
}
