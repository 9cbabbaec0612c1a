/*
 * Immutable pair of old and new LoginStatus that LoginResult raises through LoginStatusChanged
 * whenever its setter changes the status.
 */
using System;

namespace Zensatec.ClientModel
{
    public class LoginStatusChangedEventArgs : EventArgs
    {
        public LoginStatusChangedEventArgs(LoginStatus oldLoginStatus, LoginStatus newLoginStatus)
        {
            OldLoginStatus = oldLoginStatus;
            NewLoginStatus = newLoginStatus;
        }

        public LoginStatus OldLoginStatus { get; }

        public LoginStatus NewLoginStatus { get; }
    }
}
