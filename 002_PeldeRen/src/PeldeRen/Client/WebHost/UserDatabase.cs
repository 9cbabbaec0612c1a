/*
 * Maps forms-authentication identifiers to users and checks logins against the web user list in
 * the global web host configuration. A fixed GUID stands for an anonymous user and always maps to
 * a principal named "Anonymous" without a lookup.
 */
using System;
using System.Linq;
using Zensatec.Configuration;
using Nancy;
using Nancy.Authentication.Forms;
using Nancy.Security;

namespace PeldeRen.Client.WebHost
{
    public class UserDatabase : IUserMapper
    {
        public const string ANONYMOUS = "ANONYMOUS";
        public static readonly Guid ANONYMOUS_GUID = new Guid("A43133D8-F2CF-4C5E-96C7-D7FD0D582008");

        public IUserIdentity GetUserFromIdentifier(Guid identifier, NancyContext context)
        {
            if (identifier == ANONYMOUS_GUID) return new ClaimsPrincipal("Anonymous", null);
            // A missing user list or an unknown identifier returns null.
            var user = GlobalConfig.WebHost.Config.WebUsers?.FirstOrDefault(u => u.Id == identifier);
            if (user == null) return null;
            return new ClaimsPrincipal(user.Username, null);
        }

        /// <summary>
        ///     Validates the username and password.
        /// </summary>
        /// <param name="username">Username as <see cref="string" />.</param>
        /// <param name="password">Password as <see cref="string" />.</param>
        /// <returns>Guid of the user's row, or null if not validated.</returns>
        public static Guid? ValidateUser(string username, string password)
        {
            // The username matches ignoring case in the current culture, and the password must
            // match exactly. The first matching entry wins, and a missing list yields null.
            var user =
                GlobalConfig.WebHost.Config.WebUsers?.FirstOrDefault(u =>
                    u.Username?.Equals(username, StringComparison.CurrentCultureIgnoreCase) == true &&
                    u.Password == password);

            return user?.Id;
        }
    }
}
