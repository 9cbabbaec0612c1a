// Stand-in for Nancy.Security and Nancy.Authentication.Forms: the user identity, the user mapper
// and forms authentication with a signed cookie that carries the user's Guid.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Nancy.Extensions;
using Nancy.Responses;
using Nancy.Security;

namespace Nancy.Security
{
    public interface IUserIdentity
    {
        string UserName { get; }

        IEnumerable<string> Claims { get; }
    }
}

namespace Nancy.Authentication.Forms
{
    public interface IUserMapper
    {
        IUserIdentity GetUserFromIdentifier(Guid identifier, NancyContext context);
    }

    public class FormsAuthenticationConfiguration
    {
        /// <summary>Where a 401 answer is sent, with the asked path as returnUrl.</summary>
        public string RedirectUrl { get; set; }

        public IUserMapper UserMapper { get; set; }
    }

    public static class FormsAuthentication
    {
        private const string CookieName = "_ncfa";

        /// <summary>Made once per process: cookies stop being valid when the program restarts.</summary>
        private static readonly byte[] SigningKey = CreateSigningKey();

        public static void Enable(INancyModule module, FormsAuthenticationConfiguration configuration)
        {
            module.Before.AddItemToEndOfPipeline(context =>
            {
                var identifier = ReadCookie(context);
                context.CurrentUser = identifier.HasValue ? configuration.UserMapper.GetUserFromIdentifier(identifier.Value, context) : null;
                return null;
            });
            module.After.AddItemToEndOfPipeline(context =>
            {
                if (context.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    var returnUrl = context.Request.Path + context.Request.Url.Query;
                    context.Response = context.GetRedirect(configuration.RedirectUrl + "?returnUrl=" + Uri.EscapeDataString(returnUrl));
                }
            });
        }

        internal static Response LogInAndRedirect(NancyContext context, Guid userIdentifier, DateTime? cookieExpiry, string fallbackRedirectUrl)
        {
            string returnUrl = context.Request.QueryValues["returnUrl"];
            var local = returnUrl != null && returnUrl.StartsWith("/") && !returnUrl.StartsWith("//") && !returnUrl.StartsWith("/\\");
            var response = context.GetRedirect(local ? returnUrl : fallbackRedirectUrl);
            var value = userIdentifier.ToString("N") + "." + Sign(userIdentifier);
            var expires = cookieExpiry.HasValue ? "; expires=" + cookieExpiry.Value.ToUniversalTime().ToString("R") : string.Empty;
            response.Headers["Set-Cookie"] = CookieName + "=" + value + "; path=/; HttpOnly" + expires;
            return response;
        }

        internal static Response LogOutAndRedirect(NancyContext context, string redirectUrl)
        {
            var response = context.GetRedirect(redirectUrl);
            response.Headers["Set-Cookie"] = CookieName + "=; path=/; HttpOnly; expires=Thu, 01 Jan 1970 00:00:00 GMT";
            return response;
        }

        private static Guid? ReadCookie(NancyContext context)
        {
            if (!context.Request.Cookies.TryGetValue(CookieName, out var value))
            {
                return null;
            }
            var parts = value.Split('.');
            if (parts.Length != 2 || !Guid.TryParse(parts[0], out var identifier))
            {
                return null;
            }
            var expected = Sign(identifier);
            var difference = expected.Length ^ parts[1].Length;
            for (var i = 0; i < Math.Min(expected.Length, parts[1].Length); i++)
            {
                difference |= expected[i] ^ parts[1][i];
            }
            return difference == 0 ? identifier : (Guid?)null;
        }

        /// <summary>
        /// This stub only signs the Guid and does not encrypt it, whereas Nancy's forms
        /// authentication encrypts the identifier and adds an HMAC, using its
        /// CryptographyConfiguration.
        /// </summary>
        private static string Sign(Guid identifier)
        {
            using (var hmac = new HMACSHA256(SigningKey))
            {
                return BitConverter.ToString(hmac.ComputeHash(Encoding.ASCII.GetBytes(identifier.ToString("N")))).Replace("-", string.Empty);
            }
        }

        private static byte[] CreateSigningKey()
        {
            var key = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(key);
            }
            return key;
        }
    }

    public static class ModuleExtensions
    {
        /// <summary>Sets the login cookie (a session cookie when cookieExpiry is null) and redirects to the
        /// query's local returnUrl, else to fallbackRedirectUrl.</summary>
        public static Response LoginAndRedirect(this INancyModule module, Guid userIdentifier, DateTime? cookieExpiry = null, string fallbackRedirectUrl = "/")
        {
            return FormsAuthentication.LogInAndRedirect(module.Context, userIdentifier, cookieExpiry, fallbackRedirectUrl);
        }

        public static Response LogoutAndRedirect(this INancyModule module, string redirectUrl)
        {
            return FormsAuthentication.LogOutAndRedirect(module.Context, redirectUrl);
        }
    }
}
