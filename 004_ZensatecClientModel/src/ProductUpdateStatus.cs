/*
 * The states of a product update. Idle has the value zero, so an unset field holds Idle.
 */
namespace Zensatec.ClientModel
{
    public enum ProductUpdateStatus
    {
        Idle,
        Checking,
        NoUpdate,
        UpdateFailed,
        WaitForDownloading,
        Downloading,
        Installing,
        Installed
    }
}
