/*
 * Handles account registration and recovery by forwarding each call to one of two shared service
 * objects and returning its awaited response unchanged. RegisterMainUser, ResetPassword and
 * FindMyId first build a request object from their arguments and then call the matching async
 * method on authApi. RegisterAndRelate and RelateUser pass their arguments straight to
 * authenticationClient. No exception is caught here, so failures from either service reach the
 * caller.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using IO.Swagger.Api;
using IO.Swagger.Client;
using Zensatec.Entity.Model;
using Torlatro;
using PeldeRen.ClientLibrary;
using PeldeRen.ClientLibrary.Service;
using Torlatro.Injection;
using Torlatro.Log;
using RegisterResponse = Zensatec.Entity.ServiceEntity.RegisterResponse;

namespace AccountManagement
{
    internal partial class UserManager : GeneralInjected, IUserManager
    {
        public async Task<LoginResponse> RegisterMainUser(string userName, string password, string email, string screenName)
        {
            RegisterRequestV2 request = BuildRegisterRequest(userName, password, email, screenName);
            return await authApi.AuthRegisterMainUserAsync(request);
        }

        public async Task<ResetPasswordResponseV2> ResetPassword(string userName, string email)
        {
            ResetPasswordRequestV2 request = BuildResetPasswordRequest(userName, email);
            return await authApi.AuthResetPasswordAsync(request);
        }

        public async Task<FindMyIdResponse> FindMyId(string email)
        {
            FindMyIdRequestV2 request = BuildFindMyIdRequest(email);
            return await authApi.AuthFindMyIdAsync(request);
        }

        /// <summary>
        /// Registers and relates in one call, and returns the RegisterResponse aliased above rather
        /// than the LoginResponse that RegisterMainUser returns.
        /// </summary>
        public async Task<RegisterResponse> RegisterAndRelate(string userName, string password, string email, string screenName, int userId, int token)
        {
            return await authenticationClient.RegisterMainUserAndRelate(userName, password, email, screenName, userId, token);
        }

        public async Task<RegisterResponse> RelateUser(int userId, int token, string userName, string password)
        {
            return await authenticationClient.RelateUserToMainUser(userId, token, userName, password);
        }
    }
}
