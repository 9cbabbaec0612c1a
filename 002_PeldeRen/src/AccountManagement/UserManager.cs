/*
 * Manages the signed-in account. It builds signed request objects for login, registration,
 * password reset and ID lookup, copies a login response into the shared Status, and keeps
 * auto-download rules both in the local configuration and through the sync service. Each request
 * builder hashes the request's values plus five resource strings with MD5 and stores the formatted
 * digest in the request's hash field. The constructor creates the service clients once from the
 * Swagger default configuration, and ApplyLoginResponse later puts the JWT on that same default
 * configuration. The local rule methods change GlobalConfig.Connection.Config.AutoDownloadRules
 * and call Save after each change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using IO.Swagger.Api;
using IO.Swagger.Client;
using Zensatec.Entity.Model;
using Torlatro.Injection;
using Newtonsoft.Json;
using Zensatec.Configuration;
using AutoDownloadRule = Zensatec.Configuration.AutoDownloadRule;
using IUserManager = Zensatec.ClientModel.IUserManager;
using LoginResult = Zensatec.ClientModel.LoginResult;
using LoginStatus = Zensatec.ClientModel.LoginStatus;
using OAuthType = Zensatec.ClientModel.OAuthType;
using RegisterResponse = Zensatec.Entity.ServiceEntity.RegisterResponse;

namespace AccountManagement
{
    internal partial class UserManager : GeneralInjected, IUserManager
    {
        /// <summary>
        /// The setter is private, but callers still see changes to its members, because
        /// ApplyLoginResponse edits the existing object rather than replacing it.
        /// </summary>
        public LoginResult Status { get; private set; }
        private readonly PeldeRen.ClientLibrary.Service.IUserService authenticationClient;
        /// <summary>
        /// Each API client is built once in the constructor from
        /// IO.Swagger.Client.Configuration.Default and is reused for every call.
        /// </summary>
        private readonly AuthApi authApi;
        private readonly HomepageApi homepageApi;
        private readonly BangumiApi bangumiApi;
        private readonly PlayHistoryApi playHistoryApi;
        private readonly IFavoriteApi favoriteApi;
        private readonly SyncApi syncApi;
        private string cachedUserToken;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserManager()
        {
            // Warmup runs before any service client is fetched or created, so it comes first.
            Account.Startup.Bootstrapper2.Warmup();

            authenticationClient = PeldeRen.ClientLibrary.Service.ServiceFactory.UserService;

            authApi = new AuthApi(IO.Swagger.Client.Configuration.Default);

            homepageApi = new HomepageApi(IO.Swagger.Client.Configuration.Default);

            bangumiApi = new BangumiApi(IO.Swagger.Client.Configuration.Default);

            playHistoryApi = new PlayHistoryApi(IO.Swagger.Client.Configuration.Default);

            favoriteApi = new FavoriteApi(IO.Swagger.Client.Configuration.Default);

            syncApi = new SyncApi(IO.Swagger.Client.Configuration.Default);

            cachedUserToken = "";
            // Injection runs after every client field is assigned and before Status exists, so
            // nothing injected may rely on Status.
            this.Inject();
            // Every instance starts logged out until a login or session restore changes Status.
            Status = new LoginResult() {LoginStatus = LoginStatus.LoggedOut};
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task TryLogin()
        {
            return RestoreSessionAsync();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Task<bool> CheckSession()
        {
            return CheckSessionAsync();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyLoginResponse(LoginResponse response)
        {
            // Only the profile and token members are written here, and LoginStatus is left as it
            // was.
            Status.UserId = response.userId;
            Status.UserName = response.userName;
            Status.Token = response.legacyTokenNumber;

            string userType = response.userType;
            // string.Equals compares ordinally and is case sensitive, so a userType that matches
            // neither resource string, or a null userType, falls through to OAuthType.None.
            if (string.Equals(userType, GetEndpointPath(50002)))
            {
                Status.UserType = OAuthType.QQ;
            }
            else if (string.Equals(userType, GetEndpointPath(50016)))
            {
                Status.UserType = OAuthType.WeChat;
            }
            else
            {
                Status.UserType = OAuthType.None;
            }

            // External ID, access token and QR code are cleared on every login, so values from an
            // earlier session don't carry over.
            Status.ExternalId = string.Empty;
            Status.AccessToken = string.Empty;
            Status.ScreenName = response.screenName;
            Status.ProfileImageUrl = response.profileImage;
            Status.QrCode = string.Empty;
            Status.JwtToken = response.token;
            // The token also goes to the default Swagger configuration, which is the object every
            // API client in the constructor was given.
            IO.Swagger.Client.Configuration.Default.JwtToken = response.token;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<string> TryLoginMainUser(string userName, string password)
        {
            return LoginAsync(userName, password);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LoginRequest BuildLoginRequest(string userName, string password)
        {
            // The same resource ID, 50024, supplies the appId in all four request builders.
            string appId = GetEndpointPath(50024);
            // This gives whole seconds since the Unix epoch. Convert.ToInt64 rounds a double to
            // the nearest even number, so 1000.5 becomes 1000 and 1001.5 becomes 1002. The same
            // value goes into both the digest and unixTimestamp.
            long timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            MD5 md5 = MD5.Create();
            try
            {
                // The values are joined with no separator in alphabetical order of their request
                // field names (appId, password, unixTimestamp, userName), followed by the same
                // five resource strings. Changing the order changes the digest.
                byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(new object[] { appId, password, timestamp.ToString(), userName, GetEndpointPath(50054), GetEndpointPath(50074), GetEndpointPath(50090), GetEndpointPath(50106), GetEndpointPath(50120) })));
                // MD5 gives 16 bytes. The 32 is only the builder's starting capacity.
                StringBuilder temp = new StringBuilder(32);
                for (int i = 0; i < buffer.Length; i++)
                {
                    byte b = buffer[i];
                    // Each digest byte is written through the same resource format string, 50138,
                    // in digest order.
                    temp.AppendFormat(GetEndpointPath(50138), b);
                }
                LoginRequest request = new LoginRequest();
                request.appId = appId;
                request.hash = temp.ToString();
                request.password = password;
                request.unixTimestamp = timestamp;
                request.userName = userName;
                return request;
            }
            finally
            {
                // Runs in finally, so the hash object is released even when encoding or hashing
                // throws.
                md5?.Dispose();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private RegisterRequestV2 BuildRegisterRequest(string userName, string password, string email, string screenName)
        {
            string appId = GetEndpointPath(50024);
            long timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            MD5 md5 = MD5.Create();
            try
            {
                // This keeps the same alphabetical field order, with email and screenName added,
                // so the password, email and screen name all feed into the signature.
                byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(new object[] { appId, email, password, screenName, timestamp.ToString(), userName, GetEndpointPath(50054), GetEndpointPath(50074), GetEndpointPath(50090), GetEndpointPath(50106), GetEndpointPath(50120) })));
                StringBuilder temp = new StringBuilder(32);
                for (int i = 0; i < buffer.Length; i++)
                {
                    byte b = buffer[i];
                    temp.AppendFormat(GetEndpointPath(50138), b);
                }
                RegisterRequestV2 request = new RegisterRequestV2();
                request.appId = appId;
                request.hash = temp.ToString();
                request.password = password;
                request.unixTimestamp = timestamp;
                request.userName = userName;
                request.email = email;
                request.screenName = screenName;
                return request;
            }
            finally
            {
                md5?.Dispose();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ResetPasswordRequestV2 BuildResetPasswordRequest(string userName, string email)
        {
            string appId = GetEndpointPath(50024);
            long timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            MD5 md5 = MD5.Create();
            try
            {
                // No password exists here, so the digest covers only appId, email, the timestamp
                // and userName, plus the five resource strings.
                byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(new object[] { appId, email, timestamp.ToString(), userName, GetEndpointPath(50054), GetEndpointPath(50074), GetEndpointPath(50090), GetEndpointPath(50106), GetEndpointPath(50120) })));
                StringBuilder temp = new StringBuilder(32);
                for (int i = 0; i < buffer.Length; i++)
                {
                    byte b = buffer[i];
                    temp.AppendFormat(GetEndpointPath(50138), b);
                }
                ResetPasswordRequestV2 request = new ResetPasswordRequestV2();
                request.appId = appId;
                request.hash = temp.ToString();
                request.unixTimestamp = timestamp;
                request.userName = userName;
                request.email = email;
                return request;
            }
            finally
            {
                md5?.Dispose();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private FindMyIdRequestV2 BuildFindMyIdRequest(string email)
        {
            string appId = GetEndpointPath(50024);
            long timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            MD5 md5 = MD5.Create();
            try
            {
                // Only appId, email and the timestamp are hashed, because this request carries no
                // user name or password.
                byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(new object[] { appId, email, timestamp.ToString(), GetEndpointPath(50054), GetEndpointPath(50074), GetEndpointPath(50090), GetEndpointPath(50106), GetEndpointPath(50120) })));
                StringBuilder temp = new StringBuilder(32);
                for (int i = 0; i < buffer.Length; i++)
                {
                    byte b = buffer[i];
                    temp.AppendFormat(GetEndpointPath(50138), b);
                }
                FindMyIdRequestV2 request = new FindMyIdRequestV2();
                request.appId = appId;
                request.hash = temp.ToString();
                request.unixTimestamp = timestamp;
                request.email = email;
                return request;
            }
            finally
            {
                md5?.Dispose();
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<RegisterResponse> RegisterMainUserAndRelate(string userName, string password, string email, string screenName, int userId,int token)
        {
            return RegisterAndRelate(userName, password, email, screenName, userId, token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<RegisterResponse> RelateUserToMainUser(int userId, int token, string userName, string password)
        {
            return RelateUser(userId, token, userName, password);
        }

        private static string GetEndpointPath(int number) => Resources2.StringResources.GetString(number);

        /// <summary>
        /// A signed-in user's rules are also kept by the service.
        /// </summary>
        public bool CanSyncSoap => Status.LoginStatus == LoginStatus.LoggedIn;

        /// <summary>
        /// When no rules are configured, this returns a new empty list that isn't stored. Otherwise
        /// it returns the live configured list.
        /// </summary>
        public IEnumerable<AutoDownloadRule> GetAllRules() => GlobalConfig.Connection.Config.AutoDownloadRules ?? new List<AutoDownloadRule>(0);

        public async Task<AutoDownloadRule> SubscribeRule(AutoDownloadRule rule)
        {
            // Both rule types carry the same members; the service's are camel-cased.
            var response = await syncApi.SyncUpdateAutoDownloadRuleAsync(rule.Id, JsonConvert.DeserializeObject<Zensatec.Entity.Model.AutoDownloadRule>(JsonConvert.SerializeObject(rule)));
            // Returns null both when the service reports failure and when it succeeds without
            // returning a rule, so callers can't tell those two cases apart.
            return response.success && response.rule != null ? JsonConvert.DeserializeObject<AutoDownloadRule>(JsonConvert.SerializeObject(response.rule)) : null;
        }

        /// <summary>
        /// Creates and stores the list if it doesn't exist yet. It doesn't check for an existing
        /// rule with the same Id, so adding twice keeps two entries.
        /// </summary>
        public void AddLocalRule(AutoDownloadRule rule)
        {
            (GlobalConfig.Connection.Config.AutoDownloadRules ??= new List<AutoDownloadRule>()).Add(rule);
            GlobalConfig.Connection.Save();
        }

        public void UpdateLocalRule(AutoDownloadRule rule)
        {
            var rules = GlobalConfig.Connection.Config.AutoDownloadRules;
            // The rule must already be in the list. If no Id matches, FindIndex returns -1 and the
            // indexer throws ArgumentOutOfRangeException before Save runs. If the list is null,
            // the lookup throws a NullReferenceException.
            rules[rules.FindIndex(r => r.Id == rule.Id)] = rule;
            GlobalConfig.Connection.Save();
        }
    }
}
