using System;
using System.Threading.Tasks;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// Checks for a new version of the program, downloads and installs it.
    /// </summary>
    public interface IUpdateManager
    {
        ProductUpdateStatus Status { get; }

        event EventHandler<ProductUpdateStatusChangedEventArgs> StatusChanged;

        Task RefreshProductUpdateStatus();

        Task ExecuteUpdate();
    }
}
