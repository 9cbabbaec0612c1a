using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public class AuthApi
    {
        private readonly ApiClient apiClient;

        public AuthApi(Configuration configuration = null)
        {
            apiClient = new ApiClient("Auth", configuration);
        }

        public Task<LoginResponse> AuthLoginAsync(LoginRequest body) =>
            apiClient.CallAsync<LoginResponse>(body: body);

        public Task<LoginResponse> AuthRenewTokenAsync() =>
            apiClient.CallAsync<LoginResponse>();

        public Task<LoginResponse> AuthRegisterMainUserAsync(RegisterRequestV2 body) =>
            apiClient.CallAsync<LoginResponse>(body: body);

        public Task<ResetPasswordResponseV2> AuthResetPasswordAsync(ResetPasswordRequestV2 body) =>
            apiClient.CallAsync<ResetPasswordResponseV2>(body: body);

        public Task<FindMyIdResponse> AuthFindMyIdAsync(FindMyIdRequestV2 body) =>
            apiClient.CallAsync<FindMyIdResponse>(body: body);

        public Task<UserUpdateProfileResponseV2> AuthUpdateProfileAsync(UserUpdateProfileRequest body) =>
            apiClient.CallAsync<UserUpdateProfileResponseV2>(body: body);

        public Task<UserUpdateProfileResponseV2> AuthUpdatePasswordAsync(UserUpdatePasswordRequest body) =>
            apiClient.CallAsync<UserUpdateProfileResponseV2>(body: body);
    }
}
