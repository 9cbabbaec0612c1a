/*
 * A standard WPF user control that runs Inject on itself during construction.
 */
using System.Windows.Controls;

namespace Torlatro.Injection.ModernUI
{
    public class InjectedUserControl : UserControl, IInjectable
    {
        /// <summary>
        /// Inject runs before any subclass constructor body, so it precedes that body's own setup.
        /// </summary>
        public InjectedUserControl() : base()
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
