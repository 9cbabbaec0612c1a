/*
 * Bundles an exception with the hBienTrNBrsmNafv7Zy object it relates to, so an error event can
 * pass both to its handlers in one argument. The constructor fills both through their setters, and
 * either can be replaced afterwards.
 */
namespace ProviderEvents
{
    using System;
    using DanmakuConnections;

    internal class ProviderErrorEventArgs : System.EventArgs
    {
        /// <summary>
        /// Read and written through GetError and SetError rather than through a property.
        /// </summary>
        private System.Exception error;

        private DanmakuConnections.hBienTrNBrsmNafv7Zy provider;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public System.Exception GetError()
        {
            return error;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void SetError(System.Exception value)
        {
            error = value;
        }

        /// <summary>
        /// Settable after construction, so every handler holding the same instance sees any later
        /// change.
        /// </summary>
        public DanmakuConnections.hBienTrNBrsmNafv7Zy Provider
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return provider;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                provider = value;
            }
        }

        /// <summary>
        /// Stores both arguments as given with no null checks, so either may be null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProviderErrorEventArgs(DanmakuConnections.hBienTrNBrsmNafv7Zy provider, System.Exception error)
        {
            SetError(error);
            Provider = provider;
        }
    }
}
