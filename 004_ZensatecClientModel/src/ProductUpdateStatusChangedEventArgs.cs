/*
 * Event data for a product update status change, holding the previous status, the new status and a
 * version string.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zensatec.ClientModel
{
    public class ProductUpdateStatusChangedEventArgs : EventArgs
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProductUpdateStatusChangedEventArgs(ProductUpdateStatus oldStatus, ProductUpdateStatus newStatus, string newVersion)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
            NewVersion = newVersion;
        }

        public ProductUpdateStatus NewStatus { get; set; }

        public ProductUpdateStatus OldStatus { get; set; }

        public string NewVersion { get; set; }
    }
}
