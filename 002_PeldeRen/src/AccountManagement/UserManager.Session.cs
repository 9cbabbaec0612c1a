/*
 * Signs a user in, renews the session token and restores a saved session through the auth API.
 * LoginAsync sends credentials and, on success, applies the response and saves the token to user
 * config. CheckSessionAsync renews the token and, if the server says registration is required,
 * raises a RegisterRequiredEvent, switches the shared Swagger client configuration to the new
 * user's token and renews once more. RestoreSessionAsync puts the saved token into that shared
 * configuration before calling CheckSessionAsync, so the renewal runs with the stored token.
 */
using FirstFloor.ModernUI.Windows.Controls;
using IO.Swagger.Api;
using Zensatec.Entity.Model;
using PeldeRen.ClientLibrary.Service;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Log;
using System;
using System.Threading.Tasks;
using System.Windows;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using LoginResult = Zensatec.ClientModel.LoginResult;

namespace AccountManagement
{
    internal partial class UserManager : GeneralInjected, IUserManager
    {
        /// <summary>
        /// Returns an empty string on success, otherwise the server's error message or the
        /// exception's message. A response that succeeds but still needs registration counts as a
        /// failure here and leaves the user logged out.
        /// </summary>
        public async Task<string> LoginAsync(string userName, string password)
        {
            string msg;
            Logger.Info($"Login with QQ {userName}");
            try
            {
                Status.LoginStatus = LoginStatus.LoggingIn;
                LoginRequest loginRequest = BuildLoginRequest(userName, password);

                LoginResponse loginResponse = await authApi.AuthLoginAsync(loginRequest);

                if (loginResponse.success && !loginResponse.registerRequired)
                {
                    ApplyLoginResponse(loginResponse);
                    // Status.JwtToken is read only after ApplyLoginResponse has run, then saved so
                    // a later RestoreSessionAsync can reuse it.
                    GlobalConfig.User.Config.JwtToken = Status.JwtToken;
                    GlobalConfig.User.Save();
                    Status.LoginStatus = LoginStatus.LoggedIn;
                    msg = string.Empty;
                }
                else
                {
                    ((IO.Swagger.Client.GlobalConfiguration)IO.Swagger.Client.Configuration.Default).JwtToken = null;
                    // Both this branch and the catch below clear the shared client token and end
                    // in LoggedOut, so LoggingIn never outlasts the call.
                    Status.LoginStatus = LoginStatus.LoggedOut;
                    msg = loginResponse.errorMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex);
                ((IO.Swagger.Client.GlobalConfiguration)IO.Swagger.Client.Configuration.Default).JwtToken = null;
                Status.LoginStatus = LoginStatus.LoggedOut;
                msg = ex.Message;
            }

            return msg;
        }
        
        /// <summary>
        /// Returns false on any exception, an unsuccessful renewal, a failed registration event, or
        /// a second renewal that fails or again asks for registration. Only the true path reaches
        /// ApplyLoginResponse.
        /// </summary>
        public async Task<bool> CheckSessionAsync()
        {
            Logger.Info("AuthRenewToken start.");

            LoginResponse result;
            try
            {
                result = await authApi.AuthRenewTokenAsync();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }

            if (!result.success)
            {
                Logger.Info("AuthRenewToken failed with return null.");
                return false;
            }

            if (result.registerRequired)
            {
                Logger.Info("AuthRenewToken success.");

                RegisterRequiredEvent registerRequiredEvent = new RegisterRequiredEvent();
                registerRequiredEvent.OldUserId = result.userId;
                registerRequiredEvent.OldToken = result.legacyTokenNumber;
                registerRequiredEvent.CurrentScreenName = result.screenName;

                // Success, NewUserId and NewJwtToken are read from the event only after the
                // awaited Invoke returns.
                await registerRequiredEvent.Invoke(null);
                if (!registerRequiredEvent.Success)
                {
                    Logger.Info("注册信息上传失败");
                    return false;
                }

                Logger.Info("LogOff and Login with " + registerRequiredEvent.NewUserId.ToString());
                // The renewal below is sent with the token of the newly registered user.
                IO.Swagger.Client.Configuration.Default.JwtToken = registerRequiredEvent.NewJwtToken;

                // Registration is tried at most once per call, because a second registerRequired
                // answer is treated as failure.
                try
                {
                    result = await authApi.AuthRenewTokenAsync();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    return false;
                }

                if (result.registerRequired || !result.success)
                {
                    Logger.Info("AuthRenewToken failed with return null.");
                    return false;
                }
            }

            ApplyLoginResponse(result);
            return true;
        }

        /// <summary>
        /// An empty or whitespace token goes straight to LogOff without contacting the server. The
        /// token is still copied into the shared client configuration first.
        /// </summary>
        public async Task RestoreSessionAsync()
        {
            string token = GlobalConfig.User.Config.JwtToken;
            ((IO.Swagger.Client.GlobalConfiguration)IO.Swagger.Client.Configuration.Default).JwtToken = token;

            if (string.IsNullOrWhiteSpace(token))
            {
                LogOff();
                return;
            }

            Status.LoginStatus = LoginStatus.LoggingIn;

            // On success, the token held in Status is written back to user config, replacing the
            // stored one.
            if (await CheckSessionAsync())
            {
                GlobalConfig.User.Config.JwtToken = Status.JwtToken;
                GlobalConfig.User.Save();
                Status.LoginStatus = LoginStatus.LoggedIn;
            }
            else
            {
                LogOff();
            }
        }
    }
}
