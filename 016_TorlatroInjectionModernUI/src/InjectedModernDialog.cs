/*
 * A ModernUI dialog that runs Inject on itself during construction, after the base dialog is
 * built.
 */
using FirstFloor.ModernUI.Windows.Controls;

namespace Torlatro.Injection.ModernUI
{
    public class InjectedModernDialog:ModernDialog,IInjectable
    {
        public InjectedModernDialog() : base()
        {
            this.Inject();
        }
        #region IInjectable
        /// <summary>
        /// A plain auto-property required by IInjectable; no code in this class assigns it.
        /// </summary>
        public InjectionContext InjectionContext
        {
            get;
            set;
        }
        #endregion
    }
}
