using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using IO.Swagger.Api;
using IO.Swagger.Client;
using Zensatec.Entity.Model;
using Torlatro.Injection;
using IUserManager = Zensatec.ClientModel.IUserManager;
using LoginResult = Zensatec.ClientModel.LoginResult;
using LoginStatus = Zensatec.ClientModel.LoginStatus;
using OAuthType = Zensatec.ClientModel.OAuthType;
using RegisterResponse = Zensatec.Entity.ServiceEntity.RegisterResponse;

namespace AccountManagement
{
    internal partial class UserManager : GeneralInjected, IUserManager
    {
        public LoginResult Status { get; private set; }
        private readonly PeldeRen.ClientLibrary.Service.IUserService authenticationClient;
        private readonly AuthApi authApi;
        private readonly HomepageApi homepageApi;
        private readonly BangumiApi bangumiApi;
        private readonly PlayHistoryApi playHistoryApi;
        private readonly IFavoriteApi favoriteApi;
        private object cachedUserToken;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserManager()
        {
            // This must run before GetUserService and the API clients are created, because those
            // calls come after it.
            InitializeLoginSubsystem();

            authenticationClient = GetUserService();

            authApi = new AuthApi(IO.Swagger.Client.Configuration.Default);

            homepageApi = new HomepageApi(IO.Swagger.Client.Configuration.Default);

            bangumiApi = new BangumiApi(IO.Swagger.Client.Configuration.Default);

            playHistoryApi = new PlayHistoryApi(IO.Swagger.Client.Configuration.Default);

            favoriteApi = new FavoriteApi(IO.Swagger.Client.Configuration.Default);

            // The cached token starts empty and is never null.
            cachedUserToken = "";
            // The instance is registered before Status is assigned, so anything resolving it
            // during registration can still see a null Status.
            RegisterInstance(this);
            // Status begins as NotLogin until a sign-in reply is applied.
            Status = new LoginResult() {LoginStatus = LoginStatus.LoggedOut};
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task TryLogin()
        {
            // This starts the session-restore steps. The state starts at -1, meaning not yet
            // started, and Start runs synchronously up to the first await.
            var stateMachine = new RestoreSessionStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Manager = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Task<bool> CheckSession()
        {
            // Same pattern as TryLogin, but the task reports true or false for the session check.
            var stateMachine = new CheckSessionStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
            stateMachine.Manager = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyLoginResponse(LoginResponse response)
        {
            // This overwrites the shared Status object field by field, with no new instance.
            // Anything already holding Status sees partial updates while this method runs.
            SetResultUserId(Status, GetResponseUserId(response));
            SetResultUserName(Status, GetResponseUserName(response));
            SetResultToken(Status, GetResponseLegacyTokenNumber(response));

            object userType = GetResponseUserType(response);
            // Only the two recognised user-type strings map to an OAuth provider. Any other value,
            // including null, becomes OAuthType.None.
            if (AreStringsEqual(userType, GetEndpointPath(50002)))
            {
                SetResultUserType(Status, OAuthType.QQ);
            }
            else if (AreStringsEqual(userType, GetEndpointPath(50016)))
            {
                SetResultUserType(Status, OAuthType.WeChat);
            }
            else
            {
                SetResultUserType(Status, OAuthType.None);
            }

            // Third-party fields are cleared on every sign-in, so values from an earlier session
            // cannot carry over.
            SetResultExternalId(Status, string.Empty);
            SetResultAccessToken(Status, string.Empty);
            SetResultScreenName(Status, GetResponseScreenName(response));
            SetResultProfileImageUrl(Status, GetResponseProfileImage(response));
            SetResultQrCode(Status, string.Empty);
            SetResultJwtToken(Status, GetResponseToken(response));
            // The token is also written to the shared default configuration, which every API
            // client built in the constructor was given. Later calls from all of them carry this
            // token.
            SetConfigurationJwtToken(IO.Swagger.Client.Configuration.Default, GetResponseToken(response));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<string> TryLoginMainUser(string userName, string password)
        {
            // User name and password are copied into the state machine before Start, because the
            // first steps run during Start.
            var stateMachine = new LoginStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder<string>.Create();
            stateMachine.Manager = this;
            stateMachine.userName = userName;
            stateMachine.password = password;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LoginRequest BuildLoginRequest(string userName, string password)
        {
            object appId = GetEndpointPath(50024);
            // Seconds since the Unix epoch, in UTC. Convert.ToInt64 rounds to the nearest second,
            // so 12.6 s past a boundary becomes 13. The same value goes into the hash and into the
            // request, so both must come from this single reading.
            long timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            MD5 md5 = MD5.Create();
            try
            {
                // The hash input is, in this order: app id, password, timestamp text, user name,
                // then five fixed parts. The order and the separator-free joining form part of the
                // signature. Moving a field or adding one changes every hash the server would
                // accept.
                byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(new object[] { appId, password, timestamp.ToString(), userName, GetEndpointPath(50054), GetEndpointPath(50074), GetEndpointPath(50090), GetEndpointPath(50106), GetEndpointPath(50120) })));
                StringBuilder temp = new StringBuilder(32);
                // MD5 yields 16 bytes. Each byte is appended through the same format entry, which
                // fills the 32-character capacity given above when each byte gives two characters.
                for (int i = 0; i < buffer.Length; i++)
                {
                    byte b = buffer[i];
                    AppendFormattedText(temp, GetEndpointPath(50138), b);
                }
                LoginRequest request = new LoginRequest();
                SetLoginRequestAppId(request, appId);
                SetLoginRequestHash(request, temp.ToString());
                SetLoginRequestPassword(request, password);
                SetLoginRequestUnixTimestamp(request, timestamp);
                SetLoginRequestUserName(request, userName);
                return request;
            }
            finally
            {
                // Runs whether the hash or a setter succeeds or throws, so the MD5 instance never
                // outlives this call.
                md5?.Dispose();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private RegisterRequestV2 BuildRegisterRequest(string userName, string password, string email, string screenName)
        {
            object appId = GetEndpointPath(50024);
            long timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            MD5 md5 = MD5.Create();
            try
            {
                // The register signature adds email and screen name, but the order stays app id,
                // email, password, screen name, timestamp, user name, then the same five fixed
                // parts. This is a different order from the login signature, so the two builders
                // cannot share one concatenation.
                byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(new object[] { appId, email, password, screenName, timestamp.ToString(), userName, GetEndpointPath(50054), GetEndpointPath(50074), GetEndpointPath(50090), GetEndpointPath(50106), GetEndpointPath(50120) })));
                StringBuilder temp = new StringBuilder(32);
                for (int i = 0; i < buffer.Length; i++)
                {
                    byte b = buffer[i];
                    AppendFormattedText(temp, GetEndpointPath(50138), b);
                }
                RegisterRequestV2 request = new RegisterRequestV2();
                SetRegisterRequestAppId(request, appId);
                SetRegisterRequestHash(request, temp.ToString());
                SetRegisterRequestPassword(request, password);
                SetRegisterRequestUnixTimestamp(request, timestamp);
                SetRegisterRequestUserName(request, userName);
                SetRegisterRequestEmail(request, email);
                SetRegisterRequestScreenName(request, screenName);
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
            object appId = GetEndpointPath(50024);
            long timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            MD5 md5 = MD5.Create();
            try
            {
                // For a reset request the hash covers app id, email, timestamp and user name,
                // followed by the fixed parts. No password is taken here and none goes into the
                // hash.
                byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(new object[] { appId, email, timestamp.ToString(), userName, GetEndpointPath(50054), GetEndpointPath(50074), GetEndpointPath(50090), GetEndpointPath(50106), GetEndpointPath(50120) })));
                StringBuilder temp = new StringBuilder(32);
                for (int i = 0; i < buffer.Length; i++)
                {
                    byte b = buffer[i];
                    AppendFormattedText(temp, GetEndpointPath(50138), b);
                }
                ResetPasswordRequestV2 request = new ResetPasswordRequestV2();
                SetResetPasswordRequestAppId(request, appId);
                SetResetPasswordRequestHash(request, temp.ToString());
                SetResetPasswordRequestUnixTimestamp(request, timestamp);
                SetResetPasswordRequestUserName(request, userName);
                SetResetPasswordRequestEmail(request, email);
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
            object appId = GetEndpointPath(50024);
            long timestamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            MD5 md5 = MD5.Create();
            try
            {
                // Here only app id, email and timestamp come before the fixed parts, because this
                // request carries no user name.
                byte[] buffer = md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(new object[] { appId, email, timestamp.ToString(), GetEndpointPath(50054), GetEndpointPath(50074), GetEndpointPath(50090), GetEndpointPath(50106), GetEndpointPath(50120) })));
                StringBuilder temp = new StringBuilder(32);
                for (int i = 0; i < buffer.Length; i++)
                {
                    byte b = buffer[i];
                    AppendFormattedText(temp, GetEndpointPath(50138), b);
                }
                FindMyIdRequestV2 request = new FindMyIdRequestV2();
                SetFindMyIdRequestAppId(request, appId);
                SetFindMyIdRequestHash(request, temp.ToString());
                SetFindMyIdRequestUnixTimestamp(request, timestamp);
                SetFindMyIdRequestEmail(request, email);
                return request;
            }
            finally
            {
                md5?.Dispose();
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<LoginResponse> RegisterMainUser(string userName, string password, string email, string screenName)
        {
            // Field order here does not matter as long as every field is set before Start.
            var stateMachine = new RegisterMainUserStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder<LoginResponse>.Create();
            stateMachine.Owner = this;
            stateMachine.userName = userName;
            stateMachine.password = password;
            stateMachine.email = email;
            stateMachine.screenName = screenName;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<ResetPasswordResponseV2> ResetPassword(string userName, string email)
        {
            var stateMachine = new ResetPasswordStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder<ResetPasswordResponseV2>.Create();
            stateMachine.Owner = this;
            stateMachine.userName = userName;
            stateMachine.email = email;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<FindMyIdResponse> FindMyId(string email)
        {
            var stateMachine = new FindMyIdStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder<FindMyIdResponse>.Create();
            stateMachine.Owner = this;
            stateMachine.email = email;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<RegisterResponse> RegisterMainUserAndRelate(string userName, string password, string email, string screenName, int userId,int token)
        {
            var stateMachine = new RegisterAndRelateStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder<RegisterResponse>.Create();
            stateMachine.Owner = this;
            stateMachine.userName = userName;
            stateMachine.password = password;
            stateMachine.email = email;
            stateMachine.screenName = screenName;
            stateMachine.userId = userId;
            stateMachine.token = token;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task<RegisterResponse> RelateUserToMainUser(int userId, int token, string userName, string password)
        {
            var stateMachine = new RelateUserStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder<RegisterResponse>.Create();
            stateMachine.Owner = this;
            stateMachine.userId = userId;
            stateMachine.token = token;
            stateMachine.userName = userName;
            stateMachine.password = password;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
    }
}
