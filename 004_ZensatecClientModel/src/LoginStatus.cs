/*
 * Three login states, with LoggingIn marking a login in progress.
 */
namespace Zensatec.ClientModel
{
    public enum LoginStatus
    {
        LoggedOut,
        LoggingIn,
        LoggedIn
    }
}
