using System;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// The signed-in user; one instance lives as long as the user manager and is updated in place.
    /// </summary>
    public class LoginResult
    {
        private LoginStatus loginStatus;

        /// <summary>
        /// Raised only when the status really changes.
        /// </summary>
        public event EventHandler<LoginStatusChangedEventArgs> LoginStatusChanged;

        public LoginStatus LoginStatus
        {
            get => loginStatus;
            set
            {
                if (loginStatus == value) return;
                var oldLoginStatus = loginStatus;
                loginStatus = value;
                LoginStatusChanged?.Invoke(this, new LoginStatusChangedEventArgs(oldLoginStatus, value));
            }
        }

        public int UserId { get; set; }

        public int Token { get; set; }

        public string UserName { get; set; }

        public string ScreenName { get; set; }

        public string ProfileImageUrl { get; set; }

        public string JwtToken { get; set; }

        public string ExternalId { get; set; }

        public string AccessToken { get; set; }

        public string QrCode { get; set; }

        public OAuthType UserType { get; set; }
    }
}
