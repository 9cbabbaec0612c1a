/*
 * A ModernUI window that runs Inject on itself in its constructor.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Torlatro.Injection.ModernUI
{
    public class InjectedModernWindow: ModernWindow,IInjectable
    {
        /// <summary>
        /// The base window constructor finishes first, so Inject sees a fully built ModernWindow.
        /// </summary>
        public InjectedModernWindow() : base()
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
