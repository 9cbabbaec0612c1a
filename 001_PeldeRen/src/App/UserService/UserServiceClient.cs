/*
 * Wraps the remote user service behind IUserService: login, registration, linking an account to a
 * main user, profile updates, password reset, login-page URLs, profile images and the homepage.
 * Each call reads an endpoint template from Settings by key, resolves it with
 * UrlExtensions2.ToServiceUrl, and then either fills placeholders for a GET or posts a timestamped
 * request object as JSON. GET calls send a fixed extra header and parse the returned string off
 * the calling thread, while POST calls read their typed response from the body. The class keeps no
 * state of its own, and every request takes its client from HttpClientFactory.Default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using App.Serialization;
using Zensatec.Entity.ServiceEntity;
using JsonHttpExtensions;
using PeldeRen.ClientLibrary.Tool;
using PeldeRen.ClientLibrary.Service;
using PeldeRen.ClientLibrary.Properties;
using Newtonsoft.Json;
using UrlExtensions;

namespace App.UserService
{
    internal class UserServiceClient : IUserService
    {
        /// <summary>
        /// Only the pair 0/0 skips the network and asks for a fresh login; if just one of the two
        /// is zero, the request is still sent.
        /// </summary>
        public async Task<LoginResponse> GetLoginResult(int userId, int token)
        {
            if (userId == 0 && token == 0)
            {
                return new LoginResponse { NeedLogin = true };
            }
            // Invariant culture keeps the placeholders as plain digits whatever the current
            // culture, so userId 42 and token -7 become "42" and "-7".
            string targetUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("GetLoginResult"))
                .Replace("{_UserId_}", userId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                .Replace("{_Token_}", token.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // The dictionary adds one custom header to this GET.
            string jsonContent = await PeldeRen.ClientLibrary.Tool.HttpClientExtensions.GetStringAsync(HttpClientFactory.Default.GetHttpClient(), targetUrl, new Dictionary<string, string>
            {
                ["Torlatro-LittlePrince"] = "Zensatec-App",
            });
            // Deserialization runs on a pool thread so the caller's context isn't held while large
            // JSON is parsed.
            return await Task.Run(() => JsonConvert.DeserializeObject<LoginResponse>(jsonContent));
        }

        public async Task<LoginResponse> LoginMainUser(string userName, string password)
        {
            // A blank user name or password returns NeedLogin without contacting the service.
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
            {
                return new LoginResponse { NeedLogin = true };
            }
            string targetUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("LoginMainUser"));
            // The password travels in the AccessToken field of the request.
            var request = new AppLoginRequest { Source = "Zensatec-App", UserId = userName, AccessToken = password, Timestamp = GetTimestamp() };
            var response = await HttpClientJsonExtensions.PostJsonAsync(HttpClientFactory.Default.GetHttpClient(), targetUrl, request);

            return await System.Net.Http.HttpContentExtensions.ReadAsAsync<LoginResponse>(response.Content);
        }

        /// <summary>
        /// Gives whole seconds since the Unix epoch in UTC; the cast drops the fraction, so 1.9
        /// seconds elapsed gives 1.
        /// </summary>
        private static long GetTimestamp()
        {
            var ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long) ts.TotalSeconds;
        }

        /// <summary>
        /// Posts the new account's details with a timestamp; no input checks happen here, so empty
        /// values reach the service as given.
        /// </summary>
        public async Task<RegisterResponse> RegisterMainUser(string userName, string password, string email, string screenName)
        {
            string targetUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("RegisterMainUser"));
            var request = new RegisterRequest
            {
                UserName = userName,
                Password = password,
                Email = email,
                ScreenName = screenName,
                Timestamp = GetTimestamp(),
            };
            var response = await HttpClientJsonExtensions.PostJsonAsync(HttpClientFactory.Default.GetHttpClient(), targetUrl, request);
            return await System.Net.Http.HttpContentExtensions.ReadAsAsync<RegisterResponse>(response.Content);
        }

        /// <summary>
        /// Same as RegisterMainUser, but the request also carries the current userId and token so
        /// the service can tie the new main user to that session.
        /// </summary>
        public async Task<RegisterResponse> RegisterMainUserAndRelate(string userName, string password, string email, string screenName, int userId, int token)
        {
            string targetUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("RegisterMainUserAndRelate"));
            var request = new RegisterAndRelateRequest
            {
                UserName = userName,
                Password = password,
                Email = email,
                ScreenName = screenName,
                UserId = userId,
                Token = token,
                Timestamp = GetTimestamp(),
            };
            var response = await HttpClientJsonExtensions.PostJsonAsync(HttpClientFactory.Default.GetHttpClient(), targetUrl, request);
            return await System.Net.Http.HttpContentExtensions.ReadAsAsync<RegisterResponse>(response.Content);
        }

        /// <summary>
        /// Shares RegisterResponse with the registration calls, even though this call links an
        /// existing account rather than creating one.
        /// </summary>
        public async Task<RegisterResponse> RelateUserToMainUser(int userId, int token, string userName, string password)
        {
            string targetUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("RelateUserToMainUser"));
            var request = new RelateMainUserRequest
            {
                UserName = userName,
                Password = password,
                UserId = userId,
                Token = token,
                Timestamp = GetTimestamp(),
            };
            var response = await HttpClientJsonExtensions.PostJsonAsync(HttpClientFactory.Default.GetHttpClient(), targetUrl, request);
            return await System.Net.Http.HttpContentExtensions.ReadAsAsync<RegisterResponse>(response.Content);
        }

        public async Task<UpdateUserProfileResponse> UpdateUserScreenName(int userId, int token, string screenName)
        {
            // Both profile updates use the same "UpdateUserProfile" endpoint and request type;
            // which fields are set tells the service what to change, and unset fields keep their
            // defaults.
            string targetUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("UpdateUserProfile"));
            var request = new UpdateUserProfileRequest
            {
                UserId = userId,
                Token = token,
                ScreenName = screenName,
                Timestamp = GetTimestamp(),
            };
            var response = await HttpClientJsonExtensions.PostJsonAsync(HttpClientFactory.Default.GetHttpClient(), targetUrl, request);
            return await System.Net.Http.HttpContentExtensions.ReadAsAsync<UpdateUserProfileResponse>(response.Content);
        }

        public async Task<UpdateUserProfileResponse> UpdateUserPassword(int userId, int token, string oldPassword, string newPassword)
        {
            string targetUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("UpdateUserProfile"));
            // ScreenName is left unset here, so only the password fields carry data.
            var request = new UpdateUserProfileRequest
            {
                UserId = userId,
                Token = token,
                OldPassword = oldPassword,
                NewPassword = newPassword,
                Timestamp = GetTimestamp(),
            };
            var response = await HttpClientJsonExtensions.PostJsonAsync(HttpClientFactory.Default.GetHttpClient(), targetUrl, request);
            return await System.Net.Http.HttpContentExtensions.ReadAsAsync<UpdateUserProfileResponse>(response.Content);
        }

        public async Task<ResetPasswordResponse> ResetPassword(string userName, string email)
        {
            string targetUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("ResetPassword"));
            var request = new ResetPasswordRequest
            {
                UserName = userName,
                Email = email,
                Timestamp = GetTimestamp(),
            };
            var response = await HttpClientJsonExtensions.PostJsonAsync(HttpClientFactory.Default.GetHttpClient(), targetUrl, request);
            return await System.Net.Http.HttpContentExtensions.ReadAsAsync<ResetPasswordResponse>(response.Content);
        }
        public string GetLoginPageUrl(string type, Guid loginGuid)
        {
            // 非空检测应由调用方执行
            if (type.Equals(nameof(type), StringComparison.CurrentCultureIgnoreCase))
            {
                // The GUID is written in its default hyphenated 36-character form into the
                // "{_GUID_}" placeholder of the configured page URL.
                return UrlExtensions2.ToServiceUrl(Settings.GetSetting("QQLoginPage")).Replace("{_GUID_}", loginGuid.ToString());
            }
            else if (type.Equals(nameof(type), StringComparison.CurrentCultureIgnoreCase))
            {
                return UrlExtensions2.ToServiceUrl(Settings.GetSetting("WeiboLoginPage")).Replace("{_GUID_}", loginGuid.ToString());
            }
            else
            {
                throw new ArgumentException(nameof(type));
            }
        }
        /// <summary>
        /// Always uses the "QQLoginQuery" setting, whatever provider the login page came from.
        /// </summary>
        public string GetLoginQueryPageUrl(Guid loginGuid)
        {
            return UrlExtensions2.ToServiceUrl(Settings.GetSetting("QQLoginQuery")).Replace("{_GUID_}", loginGuid.ToString());
        }
        /// <summary>
        /// The task is returned without awaiting, and the URL is used exactly as passed, without
        /// ToServiceUrl.
        /// </summary>
        public Task<byte[]> GetProfileImageData(string url)
        {
            return HttpClientFactory.Default.GetHttpClient().GetByteArrayAsync(url);
        }
        /// <summary>
        /// Unlike GetLoginResult, a 0/0 pair is still sent, so an anonymous caller gets the
        /// homepage from the service.
        /// </summary>
        public async Task<HomepageResponse> GetHomepage(int userId = 0, int token = 0)
        {
            string targetUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("GetHomepage"))
                .Replace("{_UserId_}", userId.ToString(CultureInfo.InvariantCulture))
                .Replace("{_Token_}", token.ToString(CultureInfo.InvariantCulture));
            string jsonContent = await PeldeRen.ClientLibrary.Tool.HttpClientExtensions.GetStringAsync(HttpClientFactory.Default.GetHttpClient(), targetUrl, new Dictionary<string, string>
            {
                ["Torlatro-LittlePrince"] = "Zensatec-App",
            });
            // The downloaded string is parsed with XmlConverter rather than JsonConvert, on a pool
            // thread as in GetLoginResult.
            return await Task.Run(() => new XmlConverter<HomepageResponse>().DeserializeFromString(jsonContent));
        }
    }
}
