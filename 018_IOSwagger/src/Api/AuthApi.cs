/*
 * Typed wrappers for the account endpoints. Each method forwards its request object to the base
 * ApiClient's CallAsync as the body, or passes nothing, and returns that task unchanged. None of
 * them sends query values.
 */
using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public class AuthApi : ApiClient
    {
        public AuthApi(Configuration configuration = null) : base(configuration)
        {
        }

        public Task<LoginResponse> AuthLoginAsync(LoginRequest body) =>
            CallAsync<LoginResponse>(body: body);

        /// <summary>
        /// Passes neither a body nor query values.
        /// </summary>
        public Task<LoginResponse> AuthRenewTokenAsync() =>
            CallAsync<LoginResponse>();

        public Task<LoginResponse> AuthRegisterMainUserAsync(RegisterRequestV2 body) =>
            CallAsync<LoginResponse>(body: body);

        public Task<ResetPasswordResponseV2> AuthResetPasswordAsync(ResetPasswordRequestV2 body) =>
            CallAsync<ResetPasswordResponseV2>(body: body);

        public Task<FindMyIdResponse> AuthFindMyIdAsync(FindMyIdRequestV2 body) =>
            CallAsync<FindMyIdResponse>(body: body);

        public Task<UserUpdateProfileResponseV2> AuthUpdateProfileAsync(UserUpdateProfileRequest body) =>
            CallAsync<UserUpdateProfileResponseV2>(body: body);

        /// <summary>
        /// Returns the same response type as the profile update.
        /// </summary>
        public Task<UserUpdateProfileResponseV2> AuthUpdatePasswordAsync(UserUpdatePasswordRequest body) =>
            CallAsync<UserUpdateProfileResponseV2>(body: body);
    }
}
